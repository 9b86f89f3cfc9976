/*
 * A XAML markup extension that turns its Key and Default into a Binding to the Translation
 * property of a new TranslationItem, and returns whatever that binding provides for the target.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace Ash_Lang2.Interop
{
  /// <summary>
  /// XAML Markup Extension modeled on System.Windows.Markup.StaticExtension
  /// along the lines of https://stackoverflow.com/a/907240 .
  /// </summary>
  public class _Extension : MarkupExtension
  {
    [ConstructorArgument("key")]
    public String Key { get; set; }

    [ConstructorArgument("default")]
    public String Default { get; set; }

    public _Extension() { }
    public _Extension(String Key, String Default)
    {
      this.Key = Key;
      this.Default = Default;
    }

    public override Object ProvideValue(IServiceProvider serviceProvider)
    {
      Binding b = new Binding("Translation");
      // Each use builds its own TranslationItem as the binding source, so targets share no source
      // object.
      b.Source = new TranslationItem(Key, Default);

      return b.ProvideValue(serviceProvider);
    }
  }
}
