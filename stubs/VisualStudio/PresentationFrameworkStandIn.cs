// Stands in for WPF's PresentationFramework assembly, which Mono does not have. The shell SDK's
// ThreadHelper finds the UI thread's Dispatcher in a method that also names
// System.Windows.Application.Current (read only when no UI thread was set); Mono compiles a method
// only when every assembly it names loads, so without this every ThreadHelper.CheckAccess throws
// FileNotFoundException. On Windows the real assembly loads and this resolver is never asked.
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Threading;

namespace VisualStudio.StandIn
{
    static class PresentationFrameworkStandIn
    {
        static Assembly assembly;

        internal static void Install()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name != "PresentationFramework")
                return null;
            lock (typeof(PresentationFrameworkStandIn))
                return assembly ?? (assembly = Build());
        }

        // System.Windows.Application with only its static Current, which is null: there is no WPF
        // application.
        static Assembly Build()
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = builder.DefineDynamicModule("PresentationFramework");
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class, typeof(DispatcherObject));
            var getCurrent = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName | MethodAttributes.HideBySig, application, Type.EmptyTypes);
            var il = getCurrent.GetILGenerator();
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ret);
            application.DefineProperty("Current", PropertyAttributes.None, application, null).SetGetMethod(getCurrent);
            application.CreateType();
            return builder;
        }
    }
}
