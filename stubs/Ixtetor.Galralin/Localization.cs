// Stand-in of the Galralin framework: text resources read from embedded JSON files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.Localization;

namespace Ixtetor.Galralin.Localization;

// The resource's texts are the embedded Localization/{name}/en.json of its assembly.
[AttributeUsage(AttributeTargets.Class)]
public class LocalizationResourceNameAttribute(string name) : Attribute
{
    public string Name => name;
}

public static class CultureHelper
{
    public static bool IsRtl => CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
}

internal class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly ConcurrentDictionary<Type, IStringLocalizer> _localizers = new();

    public IStringLocalizer Create(Type resourceSource) => _localizers.GetOrAdd(resourceSource, Load);

    public IStringLocalizer Create(string baseName, string location) => new JsonStringLocalizer([]);

    private static JsonStringLocalizer Load(Type resourceType)
    {
        var name = resourceType.GetCustomAttribute<LocalizationResourceNameAttribute>()?.Name;
        var resourceName = resourceType.Assembly.GetManifestResourceNames().FirstOrDefault(resource => resource.EndsWith($".Localization.{name}.en.json"));
        if (name == null || resourceName == null)
        {
            return new JsonStringLocalizer([]);
        }
        using var document = JsonDocument.Parse(resourceType.Assembly.GetManifestResourceStream(resourceName)!);
        return new JsonStringLocalizer(document.RootElement.GetProperty("texts").EnumerateObject().ToDictionary(text => text.Name, text => text.Value.GetString()!));
    }
}

// A missing key gives the key itself.
internal class JsonStringLocalizer(Dictionary<string, string> texts) : IStringLocalizer
{
    public LocalizedString this[string name] =>
        texts.TryGetValue(name, out var value) ? new(name, value) : new(name, name, resourceNotFound: true);

    public LocalizedString this[string name, params object[] arguments] =>
        new(name, string.Format(this[name].Value, arguments), this[name].ResourceNotFound);

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => texts.Select(text => new LocalizedString(text.Key, text.Value));
}
