// Stands in for Microsoft's InstallUtil.exe (.NET Framework), the host that runs an assembly's
// [RunInstaller(true)] installers with the setup's parameters, as the product's setup runs 004's
// AddInInstaller with /Keycode=[KEYCODE]. Mono's installutil can't be that host: it refuses every
// /Name=value option (usage, exit code 1), never gives the installers the command line, and prints
// an installer's exception only as "Can not create installer of type ..." and exits 0.
// As InstallUtil does: the options become the InstallContext's parameters, the install is
// transacted, and a failure is printed and rolled back (exit code 1); a success is committed (0).
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

static class InstallUtil
{
    // Runs each installer itself: Mono's Installer.Install, Rollback and Commit are empty, so a
    // TransactedInstaller would not run the installers that it holds.
    static int Main(string[] args)
    {
        // Parsed here as InstallUtil's InstallContext does (/Name=value, /Name): Mono's keeps the
        // leading / in each name, so the installers would find no "Keycode".
        var options = args.Where(a => a.StartsWith("/") || a.StartsWith("-")).ToArray();
        var context = new InstallContext();
        foreach (var option in options.Select(o => o.Substring(1)))
        {
            int at = option.IndexOf('=');
            context.Parameters[at < 0 ? option : option.Substring(0, at)] = at < 0 ? "" : option.Substring(at + 1);
        }

        var installers = Assembly.LoadFrom(args.Except(options).Single()).GetTypes()
            .Where(t => typeof(Installer).IsAssignableFrom(t) && t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true)
            .Select(t => (Installer)Activator.CreateInstance(t))
            .ToList();
        var states = installers.ToDictionary(i => i, i => (IDictionary)new Hashtable());

        foreach (var installer in installers)
        {
            installer.Context = context;
            try
            {
                installer.Install(states[installer]);
            }
            catch (Exception e)
            {
                Console.WriteLine("An exception occurred during the Install phase.");
                Console.WriteLine(e.GetType() + ": " + e.Message);
                Console.WriteLine("The Rollback phase of the installation is beginning.");
                foreach (var done in installers.Take(installers.IndexOf(installer) + 1).Reverse())
                {
                    try { done.Rollback(states[done]); } catch (Exception r) { Console.WriteLine(r.Message); }
                }
                return 1;
            }
        }

        installers.ForEach(i => i.Commit(states[i]));
        Console.WriteLine("The Commit phase completed successfully.");
        return 0;
    }
}
