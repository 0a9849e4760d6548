/*
 * Builds one Style from several style resources named in a space-separated list, resolving each
 * key as a static resource and merging the styles in list order. The key "." stands for the target
 * object's type, i.e. its implicit style.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace CommonLib.Controls.Extensions;

[MarkupExtensionReturnType(typeof(Style))]
public class MultiStyleExtension: MarkupExtension
{
    private readonly string[] _resourceKeys;

    public MultiStyleExtension(string inputResourceKeys)
    {
        if (string.IsNullOrWhiteSpace(inputResourceKeys))
        {
            throw new ArgumentNullException("inputResourceKeys");
        } 
            
        _resourceKeys = inputResourceKeys.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (_resourceKeys.Length == 0)
        {
            throw new ArgumentException();
        }
    } 

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        Style style = new Style();
        foreach (var styleKey in _resourceKeys)
        {
            object key = styleKey;
            if (styleKey == ".")
            {
                // The target object is the one receiving the style, so "." on a Button resolves
                // the style keyed by typeof(Button).
                var service = (IProvideValueTarget) serviceProvider.GetService(typeof(IProvideValueTarget));
                key = service.TargetObject.GetType();
            }

            if (!(new StaticResourceExtension(key).ProvideValue(serviceProvider) is Style innerStyle))
            {
                throw new ArgumentException();
            }
            style.Merge(innerStyle);
        }
        return style;
    }
}

internal static class StyleExtensions
{
    public static void Merge(this Style style1, Style style2)
    {
        if (style1 == null)
        {
            throw new ArgumentNullException("style1");
        }       
        if (style2 == null)
        {
            throw new ArgumentNullException("style2");
        }
            
        // Narrows the target type: merging a Button style into one targeting FrameworkElement
        // changes it to Button, while the reverse order keeps Button.
        if (style1.TargetType.IsAssignableFrom(style2.TargetType))
        {
            style1.TargetType = style2.TargetType;
        }

        // Recursing first places base setters and triggers ahead of the style's own.
        if (style2.BasedOn != null)
            Merge(style1, style2.BasedOn);

        foreach (SetterBase setter in style2.Setters)
            style1.Setters.Add(setter);

        foreach (TriggerBase trigger in style2.Triggers)
            style1.Triggers.Add(trigger);

        // Later styles overwrite earlier resources with the same key.
        foreach (object x in style2.Resources.Keys)
            style1.Resources[x] = style2.Resources[x];
    }
}
