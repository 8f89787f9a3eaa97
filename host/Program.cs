/*
 * Applies the command-line options, then feeds each stdin line to GameHost until input ends or
 * quit. Each line is echoed with "> " so the transcript interleaves commands with their output.
 */
using System;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Program
{
    public static void Main(string[] args)
    {
        // Options come in flag-value pairs; an unpaired last argument is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--prefs":
                    PlayerPrefs.Load(args[i + 1]);
                    break;
                case "--config":
                    Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", Path.GetFullPath(args[i + 1]));
                    break;
                case "--seed":
                    Random.InitState(int.Parse(args[i + 1]));
                    break;
            }
        }

        // Set before the scene is built so that only warnings and errors reach the console.
        Debug.unityLogger.filterLogType = LogType.Warning;
        var host = new GameHost(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!host.Do(line))
                break;
        }
    }
}
