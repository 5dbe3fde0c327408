/*
 * Constructs PrivacyCore for VelrarenAntiTrack before Form1, whose StartFilter reads
 * PrivacyCore.Instance, then runs the form's message loop until it closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PrivacyCore.Models.Enum;

[assembly: InternalsVisibleTo("PFNetFilterCS.Tests")]

namespace PFNetFilterCS
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new PrivacyCore.PrivacyCore(Products.VelrarenAntiTrack);
            Application.Run(new Form1());
        }
    }
}
