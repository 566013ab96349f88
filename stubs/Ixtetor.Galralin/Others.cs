// Stand-in of the Galralin framework: DTO bases, features, JSON, file sets and small helpers.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using Microsoft.Extensions.FileProviders;

namespace Ixtetor.Galralin.ObjectExtending
{
    public class ExtensibleObject
    {
        public Dictionary<string, object> ExtraProperties { get; set; } = new();
    }
}

namespace Ixtetor.Galralin.ObjectExtending.Modularity
{
    public static class ModuleExtensionConfigurationHelper
    {
        // Copies the entity's extension properties onto the forms; none are configured here.
        public static void ApplyEntityConfigurationToUi(string moduleName, string entityName, Type[] createFormTypes = null, Type[] editFormTypes = null)
        {
        }
    }
}

namespace Ixtetor.Galralin.Application.Dtos
{
    public class ExtensibleEntityDto<TKey> : ObjectExtending.ExtensibleObject
    {
        public TKey Id { get; set; }
    }

    public class ListResultDto<T>
    {
        public IReadOnlyList<T> Items { get; set; } = [];
    }
}

namespace Ixtetor.Galralin.Domain.Entities
{
    public interface IHasConcurrencyStamp
    {
        string ConcurrencyStamp { get; set; }
    }
}

namespace Ixtetor.Galralin.Threading
{
    public class OneTimeRunner
    {
        private int _ran;

        public void Run(Action action)
        {
            if (Interlocked.Exchange(ref _ran, 1) == 0)
            {
                action();
            }
        }
    }
}

namespace Ixtetor.Galralin.GlobalFeatures
{
    public class GlobalFeatureManager
    {
        public static GlobalFeatureManager Instance { get; } = new();

        private readonly HashSet<Type> _enabled = new();

        public bool IsEnabled<TFeature>() => _enabled.Contains(typeof(TFeature));

        public void Enable<TFeature>() => _enabled.Add(typeof(TFeature));
    }
}

namespace Ixtetor.Galralin.Json
{
    public interface IJsonSerializer
    {
        string Serialize(object obj, bool camelCase = true, bool indented = false);
    }

    internal class SystemTextJsonSerializer : IJsonSerializer
    {
        public string Serialize(object obj, bool camelCase = true, bool indented = false) => JsonSerializer.Serialize(obj,
            new JsonSerializerOptions { PropertyNamingPolicy = camelCase ? JsonNamingPolicy.CamelCase : null, WriteIndented = indented });
    }
}

namespace Ixtetor.Galralin.VirtualFileSystem
{
    public class GalralinVirtualFileSystemOptions
    {
        public VirtualFileSetList FileSets { get; } = new();
    }

    // An embedded file is served at its path in its project, such as /Pages/....
    public class VirtualFileSetList : List<IFileProvider>
    {
        public void AddEmbedded<T>() => Add(new EmbeddedFileProvider(typeof(T).Assembly, typeof(T).Assembly.GetName().Name));
    }
}
