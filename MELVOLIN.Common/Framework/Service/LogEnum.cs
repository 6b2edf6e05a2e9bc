/*
 * Two logging enums: a category for each entry and a subtype naming the stage or action being
 * logged. Both start at 1, so a zero or default value matches no named member.
 */
namespace MELVOLIN.Common.Framework.Service
{
    public enum LogType
    {
        Information = 1,
        Debug = 2,
        Error = 3,
        Warning = 4,
        Critical = 5,
        AssistorLite = 6,
        Fail = 7,
        Use = 8,
        Tool = 9,
        MIPS = 10,
        Normal = 11,
    }

    public enum LogSubType
    {
        Download = 1,
        Install = 2,
        Initialized = 3,
        Open = 4,
        Execute = 5,
        Finalize = 6,
        UnInstall = 7,
        Navigate=8,
        InvalidDevice = 9,
        SplashScreen = 10,
        SplashClose = 11,
        Processing = 12,
        Action_Application = 13,
        TOOL = 14,
        Stretched = 15
    }
}
