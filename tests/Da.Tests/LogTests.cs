/*
 * The program's log: Framework.Log writes to the day's file under the local application data folder.
 */
using Xunit;

namespace Da.Tests;

/// <summary>
/// Checks that Framework.Log.Error writes the formatted message, tagged [ERR], and the exception's
/// type and text to the day's log file. A fresh Guid marker picks out this test's entry in the
/// shared file.
/// </summary>
public class LogTests
{
    [Fact]
    public void AnErrorIsWrittenToTheDaysLogFile()
    {
        var marker = Guid.NewGuid().ToString();
        Framework.Log.Error(new InvalidOperationException("boom"), "export failed for {marker}", marker);

        var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Da", "logs", $"da-{DateTime.Now:yyyyMMdd}.log");
        // FileShare.ReadWrite lets the test read the file while the logger may still hold it open
        // for writing.
        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var text = reader.ReadToEnd();
        Assert.Contains("[ERR] export failed for " + marker, text);
        Assert.Contains("System.InvalidOperationException: boom", text);
    }
}
