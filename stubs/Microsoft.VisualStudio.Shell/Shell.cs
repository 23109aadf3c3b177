// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell.15.0).
// The served package cannot run under Mono (its IVsPackage.SetSite needs WPF), so this plain
// replacement holds only what the project's packages call: a package sited on a service provider,
// menu commands with a status query, the registration attributes and VSConstants.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.Win32;

namespace Microsoft.VisualStudio
{
    public static class VSConstants
    {
        public const int S_OK = 0;
    }
}

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>A package: the host sites it on its services, which then runs Initialize.</summary>
    public abstract class Package : IServiceProvider
    {
        private static IServiceProvider globalProvider;
        private IServiceProvider site;
        private OleMenuCommandService menuService;

        /// <summary>Called by the host; the site's services become the package's and the global ones.</summary>
        public int SetSite(IServiceProvider serviceProvider)
        {
            site = serviceProvider;
            globalProvider = serviceProvider;
            menuService = new OleMenuCommandService();
            Initialize();
            return VSConstants.S_OK;
        }

        protected virtual void Initialize()
        {
        }

        /// <summary>The package's menu command service, or a service of its site.</summary>
        protected object GetService(Type serviceType)
        {
            if (serviceType == typeof(IMenuCommandService) || serviceType == typeof(OleMenuCommandService))
                return menuService;
            return site?.GetService(serviceType);
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }

        public static object GetGlobalService(Type serviceType)
        {
            return globalProvider?.GetService(serviceType);
        }

        /// <summary>The IDE's registry root, HKCU\Software\Microsoft\VisualStudio\&lt;DTE version&gt;.</summary>
        public RegistryKey ApplicationRegistryRoot
        {
            get
            {
                string version = ((EnvDTE.DTE)GetService(typeof(EnvDTE.DTE))).Version;
                return Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version);
            }
        }
    }

    /// <summary>The package's menu commands, which the host queries and invokes.</summary>
    public class OleMenuCommandService
    {
        public List<MenuCommand> Commands { get; } = new List<MenuCommand>();

        public void AddCommand(MenuCommand command)
        {
            Commands.Add(command);
        }
    }

    /// <summary>A menu command whose status the host queries before it shows the command.</summary>
    public class OleMenuCommand : MenuCommand
    {
        public OleMenuCommand(EventHandler invokeHandler, CommandID id) : base(invokeHandler, id)
        {
        }

        public event EventHandler BeforeQueryStatus;

        /// <summary>Read by the host before it shows the command: raises BeforeQueryStatus first.</summary>
        public override int OleStatus
        {
            get
            {
                BeforeQueryStatus?.Invoke(this, EventArgs.Empty);
                return base.OleStatus;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute
    {
        public bool UseManagedResourcesOnly { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : Attribute
    {
        public InstalledProductRegistrationAttribute(string productName, string productDetails, string productId)
        {
        }

        public short IconResourceID { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideMenuResourceAttribute : Attribute
    {
        public ProvideMenuResourceAttribute(string resourceID, int version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAutoLoadAttribute : Attribute
    {
        public ProvideAutoLoadAttribute(string cmdUiContextGuid)
        {
        }
    }
}
