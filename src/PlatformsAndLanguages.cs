/*
 * Declares combinable platform flags, each a distinct power of two, and language codes.
 */
using System;

[Flags]
public enum Platforms
{
    None = 1,
    PC = 2,
    Steam = 4,
    XBoxOne = 8,
    PS4 = 16,
    WiiU = 32
}

public enum Languages { en, de, fr, it, es, ja, ko, ru, zh, pt }
