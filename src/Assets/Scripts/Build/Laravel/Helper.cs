/*
 * Reports which desktop platform the build runs on, so the builder can refuse anything but
 * Windows.
 */
using System;
using System.IO;

namespace Build.Laravel
{
    public class Helper
    {
        public enum PlatformEnum
        {
            Windows,
            Mac,
            Linux
        }

        public static PlatformEnum GetOsVersion()
        {
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Unix:
                    // Some runtimes report macOS as Unix, so these four top-level macOS folders
                    // tell it apart from Linux. The non-short-circuit & checks all four.
                    if (Directory.Exists("/Applications") & Directory.Exists("/System")
                                                          & Directory.Exists("/Users") & Directory.Exists("/Volumes"))
                    {
                        return PlatformEnum.Mac;
                    }
                    else
                    {
                        return PlatformEnum.Linux;
                    }

                case PlatformID.MacOSX:
                    return PlatformEnum.Mac;

                default:
                    return PlatformEnum.Windows;
            }
        }
    }
}
