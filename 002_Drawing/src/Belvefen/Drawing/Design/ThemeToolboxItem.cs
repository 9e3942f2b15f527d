/*
 * Toolbox item for Theme types in a Picture designer. Built from a class name alone, it gets a
 * short display name and an embedded bitmap before locking. Creating a theme resolves the type,
 * reuses a Theme already registered with ThemeManager under the same full name or creates and
 * registers one, and throws InvalidOperationException whenever nothing can be produced.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.Serialization;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Design
{
  [Serializable]
  [ToolboxItemFilter("Belvefen.Drawing.Picture", ToolboxItemFilterType.Custom)]
  public sealed class ThemeToolboxItem : ElementToolboxItem
  {
    /// <summary>
    /// Used when a serialized toolbox item is restored.
    /// </summary>
    private ThemeToolboxItem(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public ThemeToolboxItem(string className)
    {
      this.TypeName = className;
      this.DisplayName = RootDesigner.GetShortTypeName(className);
      Bitmap bmp = global::EmbeddedResourceLoader.LoadBitmap(typeof (Theme), "Theme.bmp");
      this.Bitmap = bmp;
      // Lock makes the item read-only, so the properties above must be set first.
      this.Lock();
    }

    public ThemeToolboxItem(Type type)
      : base(type, type == (Type) null ? "" : type.Name)
    {
    }

    protected sealed override IComponent[] CreateComponentsCore(IDesignerHost host)
    {
      IComponent[] components = base.CreateComponentsCore(host);
      if (components == null || components.Length == 0)
        this.ThrowThemeNotLoaded();
      return components;
    }

    protected internal override Element CreateUnsitedElement(IDesignerHost host)
    {
      Type type = this.GetType(host, this.AssemblyName, this.TypeName, true);
      if ((object) type == null)
        this.ThrowThemeNotLoaded();
      // Looking up by full name first means later drops of the same Theme type get the registered
      // instance instead of a new one.
      Theme theme = ThemeManager.Find(type.FullName);
      if (theme == null)
      {
        theme = base.CreateUnsitedElement(host) as Theme;
        if (theme == null)
          this.ThrowThemeNotLoaded();
        ThemeManager.Register(theme);
      }
      return (Element) theme;
    }

    private void ThrowThemeNotLoaded() => throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The Theme '{0}' could not be loaded.  Ensure that the library containing the Theme has been built and a project reference has been made to the library containing the Theme.  If you have changed the name of the Theme, close and re-open the Theme's designer to update the toolbox item.", this.TypeName));
  }
}
