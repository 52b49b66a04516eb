using System;
using System.Collections.Generic;

namespace ElleVo.Framework
{
    /// <summary>
    /// A plug-in module. The shell calls the steps in the order of the modules' metadata level.
    /// </summary>
    public interface IModule
    {
        IEnumerable<Type> DefaultTools { get; }

        IEnumerable<IWizardScreen> NewProjectPages { get; }

        void Loading();

        void Load();

        void OnLoaded();

        void Unload();

        void OnUnloaded();

        void PreInitialize();

        void Initialize();

        void LoadWorkspace();

        void UnloadWorkspace();
    }
}
