/*
 * Launches the game with Windows Explorer suspended while it runs. It checks that the game
 * executable and the helper file exist in the working directory, then copies the helper to an
 * executable name. It runs that copy to suspend explorer.exe and starts the game, waiting for it
 * to exit. A finally block then runs the helper again to resume Explorer and deletes the copy.
 * Each process is awaited before the next step starts.
 */
using System;

namespace wwp_vista_win7_compatibility_fix_v1_4
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.Title = "WWP Windows Vista - Windows 7 Compatibility Fix Launcher v1.4 by Nornevia";

            Console.WriteLine("Worms World Party Windows Vista - Windows 7 Compatibility Fix Launcher");
            Console.WriteLine("Version 1.4");
            Console.WriteLine();
            Console.WriteLine("Copyright 2009 - Nornevia");
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();

            // Relative paths resolve against the current working directory, so the launcher must
            // be started from the game folder. ReadLine holds the message until Enter is pressed,
            // then the launcher exits with code 1.
            if (!System.IO.File.Exists("wwp_game.exe"))
            {
                Console.WriteLine("ERROR!");
                Console.WriteLine("The file wwp_game.exe could not be found. Please do the following:");
                Console.WriteLine("1. Uninstall Worms World Party and the Compatibility Fix");
                Console.WriteLine("2. Clean up the game's directory (delete all files in it)");
                Console.WriteLine("3. Install Worms World Party and then the latest Compatibility Fix");
                Console.ReadLine();
                Environment.Exit(1);
            }

            if (System.IO.File.Exists("suspend.dll"))
            {
                // Overwrite is true so a copy left over from an earlier run does not make Copy
                // throw.
                System.IO.File.Copy("suspend.dll", "pssuspend.exe", true);
            }
            else
            {
                Console.WriteLine("ERROR!");
                Console.WriteLine("The file suspend.dll could not be found. Please reinstall the Compatibility Fix.");
                Console.ReadLine();
                Environment.Exit(1);
            }

            Console.WriteLine("Performing pre-game actions...");
            System.Diagnostics.Process pssuspend_explorer = new System.Diagnostics.Process();
            pssuspend_explorer.StartInfo = new System.Diagnostics.ProcessStartInfo("pssuspend.exe");
            pssuspend_explorer.StartInfo.Arguments = "/accepteula explorer.exe";
            pssuspend_explorer.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            pssuspend_explorer.StartInfo.CreateNoWindow = true;
            pssuspend_explorer.Start();
            // Waiting here ensures Explorer is suspended before the game is started.
            pssuspend_explorer.WaitForExit();
            Console.WriteLine();

            Console.WriteLine("Starting Worms World Party...");
            System.Diagnostics.Process wwp_game = new System.Diagnostics.Process();
            wwp_game.StartInfo = new System.Diagnostics.ProcessStartInfo("wwp_game.exe");
            // The finally block restores Explorer even if the game fails to start, so Explorer is
            // not left suspended.
            try
            {
                wwp_game.Start();
                wwp_game.WaitForExit();
                Console.WriteLine();
            }
            finally
            {
                Console.WriteLine("Restoring Windows Explorer...");
                Console.WriteLine();
                System.Diagnostics.Process pssuspend_explorerrestore = new System.Diagnostics.Process();
                pssuspend_explorerrestore.StartInfo = new System.Diagnostics.ProcessStartInfo("pssuspend.exe");
                // The /r argument makes the helper resume explorer.exe instead of suspending it.
                pssuspend_explorerrestore.StartInfo.Arguments = "/accepteula /r explorer.exe";
                pssuspend_explorerrestore.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                pssuspend_explorerrestore.StartInfo.CreateNoWindow = true;
                pssuspend_explorerrestore.Start();
                pssuspend_explorerrestore.WaitForExit();
                System.IO.File.Delete("pssuspend.exe");
            }
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Procedure completed! Exit...");
            Environment.Exit(0);
        }
    }
}
