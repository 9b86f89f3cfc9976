/*
 * At construction, walks a window's content to collect ContentControls whose Content is a string
 * and GridView columns whose Header is a string. For each one it builds a key from the window type
 * name plus the current caption, and asks AshLangManager for a translation that falls back to that
 * caption. The results go into a ResourceDictionary merged into the window's resources, and only
 * then is each caption pointed at its key, so the lookups find the entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Collections.Generic;

namespace Ash_Lang2.Interop
{
  /// <summary>
  /// Translates the string captions of a window's controls.
  /// The key is the window's type name with the .xaml suffix,
  /// followed by the control's default text.
  /// </summary>
  public class WindowTranslator
  {
    private Window window;
    private string keyPrefix;
    private List<DependencyObject> resourceControls = new List<DependencyObject>();

    public WindowTranslator(Window window)
    {
      this.window = window;
      // A window class named MainWindow gives the prefix "MainWindow.xaml.", so a button captioned
      // OK gets the key "MainWindow.xaml.OK".
      keyPrefix = window.GetType().Name + ".xaml.";

      traverseContent(window.Content);

      fetchTranslations();
      setDynamicResources();
    }

    private void setDynamicResources()
    {
      String key;

      foreach (DependencyObject obj in resourceControls)
      {
        key = getKey(obj);
        setTranslation(key, obj);
      }
    }

    private void setTranslation(String key, DependencyObject obj)
    {
      // A ContentControl gets a dynamic resource reference, so its content follows later changes
      // to the dictionary entry; a GridViewColumn instead gets a one-time value from
      // TryFindResource, which is null when the key is missing.
      if (obj is ContentControl)
      {
        (obj as ContentControl).SetResourceReference(ContentControl.ContentProperty, key);
        return;
      }

      if (obj is GridViewColumn)
      {
        (obj as GridViewColumn).Header = window.TryFindResource(key);
      }
    }

    private String getValue(DependencyObject obj)
    {
      if (obj is ContentControl)
      {
        return (obj as ContentControl).Content as String;
      }

      if (obj is GridViewColumn)
      {
        return (obj as GridViewColumn).Header as String;
      }

      // Only ContentControls and GridViewColumns enter resourceControls, so in practice one of the
      // branches above returns.
      return "";
    }

    private String getKey(DependencyObject obj)
    {
      String key = getValue(obj);

      return keyPrefix + key;
    }

    private void fetchTranslations()
    {
      ResourceDictionary dict = new ResourceDictionary();
      String key;
      String value;

      foreach (DependencyObject obj in resourceControls)
      {
        key = getKey(obj);
        value = AshLangManager._(key, getValue(obj));

        // Captions that repeat share one key, so the later assignment simply rewrites the same
        // entry.
        dict[key] = value;
      }

      window.Resources.MergedDictionaries.Add(dict);
    }

    private void traverseContent(Object p)
    {
      // The ContentControl check comes before the general DependencyObject case, so a control's
      // Content is followed instead of its visual children, and a string caption ends the descent.
      if (p is ContentControl)
      {
        ContentControl cc = (ContentControl)p;
        // NOTE
        // Scary magic that makes this work:
        // https://stackoverflow.com/a/28196130
        // https://stackoverflow.com/a/55321661
        if (cc.Content is String)
        {
          resourceControls.Add(cc);
        }
        else
        {
          traverseContent(cc.Content);
        }

        return;
      }

      if (p is ListView)
      {
        ListView lv = (ListView)p;

        // ListView is not a ContentControl; only its View is followed, reaching the GridView
        // columns, while the list's visual children are not walked.
        traverseContent(lv.View);

        return;
      }

      if (p is GridView)
      {
        GridView gv = (GridView)p;

        foreach (GridViewColumn column in gv.Columns)
        {
          if (column.Header is String)
          {
            resourceControls.Add(column);
          }
          else
          {
            traverseContent(column.Header);
          }
        }

        return;
      }

      if (p is DependencyObject)
      {
        DependencyObject d = (DependencyObject)p;
        int len = VisualTreeHelper.GetChildrenCount(d);
        for (int i = 0; i < len; i++)
        {
          DependencyObject child = VisualTreeHelper.GetChild(d, i);
          traverseContent(child);
        }

        return;
      }
    }
  }
}
