/*
 * Property-grid editor for theme reference collections whose EditValue only shows a not-supported
 * message through the root designer and returns the value unchanged. Private helpers build
 * candidate themes: GetAvailableReferences enumerates Theme subclasses from the type discovery
 * service, CreateTheme instantiates each, and ReferencesTheme walks reference chains so themes
 * leading back to the edited one are left out.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Design
{
  public class ThemeReferenceCollectionEditor : UITypeEditor
  {
    public ThemeReferenceCollectionEditor()
    {
    }

    public override object EditValue(
      ITypeDescriptorContext context,
      System.IServiceProvider provider,
      object value)
    {
      if (provider == null || context == null)
        return value;
      if (!(provider.GetService(typeof (IDesignerHost)) is IDesignerHost designerHost))
        return value;
      if (designerHost.GetDesigner(designerHost.RootComponent) is RootDesigner designer)
        designer.ShowLiteMessage("The Lite version does not support ThemeReferenceCollection editing.");
      return value;
    }

    /// <summary>
    /// Clearing before adding means no old entries survive the replacement.
    /// </summary>
    private static void ReplaceReferences(ThemeReferenceCollection references, ThemeReference[] items)
    {
      ((ListBase) references).Clear();
      references.AddRange(items);
    }

    /// <summary>
    /// Returns an empty collection when the discovery service or its type list is missing. The key
    /// to avoid is the host's root class name, or the instance type's full name without a host; the
    /// instance's type, Theme itself and abstract types are skipped.
    /// </summary>
    private static ThemeReferenceCollection GetAvailableReferences(ITypeDescriptorContext context)
    {
      ThemeReferenceCollection referenceCollection = new ThemeReferenceCollection();
      if (!(context.GetService(typeof (ITypeDiscoveryService)) is ITypeDiscoveryService service))
        return referenceCollection;
      ICollection types = service.GetTypes(typeof (Theme), false);
      if (types == null)
        return referenceCollection;
      Type type = context.Instance.GetType();
      IDesignerHost designerHost = (IDesignerHost) context.GetService(typeof (IDesignerHost));
      string rootComponentClassName = designerHost == null ? type.FullName : designerHost.RootComponentClassName;
      foreach (Type type1 in types)
      {
        if (!(type1 == type) && !(type1 == typeof (Theme)) && !type1.IsAbstract)
        {
          Theme instance = ThemeReferenceCollectionEditor.CreateTheme(type1);
          if (instance != null && !ThemeReferenceCollectionEditor.ReferencesTheme(instance, rootComponentClassName))
            referenceCollection.Add(new ThemeReference(instance));
        }
      }
      return referenceCollection;
    }

    /// <summary>
    /// Depth-first search that is true if the theme's key, a reference key or any theme built from
    /// a reference type matches key; each temporary theme is disposed in the finally even on an
    /// early return.
    /// </summary>
    private static bool ReferencesTheme(Theme theme, string key)
    {
      if (theme.Key == key)
        return true;
      foreach (ThemeReference reference in ((Picture) theme).ThemeReferences)
      {
        if (reference.Key == key)
          return true;
        Theme instance = ThemeReferenceCollectionEditor.CreateTheme(reference.ThemeType);
        if (instance != null)
        {
          try
          {
            if (ThemeReferenceCollectionEditor.ReferencesTheme(instance, key))
              return true;
          }
          finally
          {
            ((Element) instance).Dispose();
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null for a null type, a type that is not a Theme, or any constructor failure, since
    /// every exception is swallowed.
    /// </summary>
    private static Theme CreateTheme(Type type)
    {
      if ((object) type == null)
        return (Theme) null;
      Theme theme = (Theme) null;
      try
      {
        theme = Activator.CreateInstance(type) as Theme;
      }
      catch
      {
      }
      return theme;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => context != null && context.Instance != null ? UITypeEditorEditStyle.Modal : base.GetEditStyle(context);
  }
}
