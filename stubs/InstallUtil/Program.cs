// Stand-in for the .NET Framework's InstallUtil host, which Mono's installutil.exe does not replace:
// it passes no /Key=Value parameters and sets no Context. Use: InstallUtil /Key=Value ... ASSEMBLY
// It creates each Installer marked [RunInstaller(true)] in ASSEMBLY, sets each parameter into its
// Context as given (key before the first '=', value after it with its case kept: Mono's InstallContext
// parsing lower-cases the whole argument, value too), and calls Install and then Commit with one
// state dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

static class Program
{
    static int Main(string[] args)
    {
        try
        {
            List<string> parameters = new List<string>();
            string sAssembly = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/") || arg.StartsWith("-"))
                    parameters.Add(arg.Substring(1));
                else
                    sAssembly = arg;
            }

            foreach (Type type in Assembly.LoadFrom(sAssembly).GetTypes())
            {
                RunInstallerAttribute attr = (RunInstallerAttribute) Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (attr == null || !attr.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                    continue;

                Installer installer = (Installer) Activator.CreateInstance(type);
                installer.Context = new InstallContext();
                foreach (string parameter in parameters)
                {
                    string[] pair = parameter.Split(new char[] { '=' }, 2);
                    installer.Context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
                }
                IDictionary state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);
                Console.WriteLine(type.FullName + ": installed.");
            }
            return 0;
        }
        catch (Exception exc)
        {
            Console.Error.WriteLine(exc);
            return 1;
        }
    }
}
