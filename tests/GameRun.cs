using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the start as a player would: the console commands on its standard input, what it prints returned.
public static class GameRun
{
    public static string Play(params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            WorkingDirectory = System.AppContext.BaseDirectory
        };
        using var process = Process.Start(info);
        var output = process.StandardOutput.ReadToEndAsync();
        foreach (string c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(120000), "the run did not end");
        string text = output.Result;
        Assert.DoesNotContain("[Exception]", text);
        return text;
    }

    // The part of the output after the given command's echo.
    public static string After(this string output, string command)
    {
        int i = output.IndexOf("> " + command + "\n");
        Assert.True(i >= 0, "no command " + command);
        return output.Substring(i + command.Length + 3);
    }

    // The part of the output up to the next command's echo.
    public static string Until(this string output, string command)
    {
        int i = output.IndexOf("> " + command + "\n");
        return i < 0 ? output : output.Substring(0, i);
    }
}
