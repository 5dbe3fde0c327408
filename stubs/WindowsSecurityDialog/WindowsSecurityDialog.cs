// Stand-in for the Windows credential prompt (the "Windows Security" dialog that asks for an
// administrator's user name and password). There is no such prompt here: it says so and reports
// that no credentials were given.
using System;

public class WindowsSecurityDialog
{
    public string CaptionText { get; set; }
    public string MessageText { get; set; }

    /// <summary>True when the user entered valid credentials; here never.</summary>
    public bool ValidateUser()
    {
        Console.Error.WriteLine("{0}: {1} (no credential prompt on this system)", CaptionText, MessageText);
        return false;
    }
}
