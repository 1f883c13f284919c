// Stand-in for INIParser (INI Parser Unity asset): reads and writes INI text through ini-parser-netstandard.
using IniParser.Model;
using IniParser.Parser;

public class INIParser
{
    // The whole INI text; rewritten after every write.
    public string iniString = string.Empty;

    private IniData mData = new IniData();

    public void OpenFromString(string str)
    {
        IniDataParser parser = new IniDataParser();
        parser.Configuration.AllowDuplicateKeys = true;
        parser.Configuration.OverrideDuplicateKeys = true;
        parser.Configuration.AllowDuplicateSections = true;
        parser.Configuration.SkipInvalidLines = true;
        parser.Configuration.ThrowExceptionsOnError = false;
        mData = parser.Parse(str ?? string.Empty) ?? new IniData();
        iniString = str ?? string.Empty;
    }

    public string ReadValue(string section, string key, string defaultValue)
    {
        if (!mData.Sections.ContainsSection(section))
        {
            return defaultValue;
        }
        KeyDataCollection keys = mData.Sections[section];
        return keys.ContainsKey(key) ? keys[key] : defaultValue;
    }

    public void WriteValue(string section, string key, string value)
    {
        if (!mData.Sections.ContainsSection(section))
        {
            mData.Sections.AddSection(section);
        }
        mData.Sections[section][key] = value;
        iniString = mData.ToString();
    }
}
