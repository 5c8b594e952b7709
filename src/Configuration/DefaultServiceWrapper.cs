/*
 * Reads package storage settings from the application's configuration file and turns the hotfix
 * and update roots into paths under the application's base directory. Settings are read through
 * the virtual AppSettings property on every access, and paths are joined through the injected file
 * system. Subclasses or tests can therefore replace the settings source, the base directory or the
 * path handling.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.IO;

namespace Sitecore.PackageManagementService.Configuration
{
  public class DefaultServiceWrapper : ServiceWrapper
    {
        private readonly IFileSystem _fileSystem;

        protected IFileSystem FileSystem => _fileSystem;

        public DefaultServiceWrapper(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        protected virtual string GetFullPath(string path)
        {
            // Both root properties pass through here, so a configured or default relative root
            // ends up anchored at GetBaseDirectory.
            return FileSystem.Path.Combine(GetBaseDirectory(), path);
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        protected virtual string GetBaseDirectory()
        {
            return AppContext.BaseDirectory;
        }

        public override string HotfixesRoot
        {
            // When the key is missing, the default ./PackageData/Hotfixes is built with the
            // platform's separator before it is joined to the base directory.
            get { return GetFullPath(AppSettings["HotfixesRoot"] ?? Path.Combine(".", "PackageData", "Hotfixes")); }
        }

        public override string UpdatesRoot
        {
            get { return GetFullPath(AppSettings["UpdatesRoot"] ?? Path.Combine(".", "PackageData", "Updates")); }
        }

        public override string PackageFileName
        {
            get
            {
                var value = AppSettings["PackageFileName"];

                if (string.IsNullOrEmpty(value))
                {
                    return "package.update";
                }

                return value;
            }
        }

        public override string MetadataFileName
        {
            get
            {
                var value = AppSettings["MetaFileName"];

                if (string.IsNullOrEmpty(value))
                {
                    return "package.json";
                }

                return value;
            }
        }

        /// <summary>
        /// Evaluated again on each property read, so this class never caches settings. Override it
        /// to supply a different collection.
        /// </summary>
        protected virtual NameValueCollection AppSettings => ConfigurationManager.AppSettings;
    }
}
