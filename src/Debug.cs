/*
 * Writes log lines to standard error; errors and warnings are the same lines with a prefix,
 * formatted only when arguments are passed.
 */
using System;

/// <summary>
/// Log calls with format arguments, written to standard error.
/// </summary>
public static class Debug
{
    public static void Log(object message)
    {
        Console.Error.WriteLine(message);
    }

    public static void Log(string format, params object[] args)
    {
        // Without arguments the text is written unformatted, so braces in a plain message do not
        // make string.Format throw.
        Console.Error.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }

    public static void LogError(string format, params object[] args)
    {
        Log("Error: " + format, args);
    }

    public static void LogWarning(object message)
    {
        Log("Warning: " + message);
    }
}
