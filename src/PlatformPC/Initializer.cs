/*
 * Loads settings as the PC platform's initialisation step; IsInitialized reports whether
 * SettingsData has finished loading.
 */
using UnityEngine;
using Vectrosity;

namespace PlatformPC{
	public class Initializer {

		public Initializer()
		{
		}

		//methods for platform specific initialisation steps
		public static void InitPlatform()
		{
			SettingsData.LoadSettings();
		}

		public static bool IsInitialized
		{
			get {return SettingsData.SettingsLoaded;}
		}
	}
}
