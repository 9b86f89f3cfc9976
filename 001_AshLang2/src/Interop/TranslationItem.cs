using System;
using System.ComponentModel;

namespace Ash_Lang2.Interop
{
	/// <summary>
	/// Represents a single string that will be updated when the language changes
	/// </summary>
	internal class TranslationItem : INotifyPropertyChanged
	{
		private string key;
		private string value;
		private EventHandler languageChangedHandler;

		/// <summary>
		/// Create a new string item to track language changes and notifies the control
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public TranslationItem(string key, string value)
		{
			this.key = key;
			this.value = value;
			// Kept in a field so the destructor removes the same delegate that was added. It holds
			// the item only weakly, so the static event does not keep the item alive.
			WeakReference item = new WeakReference(this);
			languageChangedHandler = (sender, e) => (item.Target as TranslationItem)?.AshLangManager_LanguageChanged(sender, e);
			AshLangManager.LanguageChanged += languageChangedHandler;
		}

		/// <summary>
		/// Be kind, unregister
		/// </summary>
		~TranslationItem()
		{
			AshLangManager.LanguageChanged -= languageChangedHandler;
		}

		/// <summary>
		/// Occurs when the language changes, thus we will want to start the process of 
		/// changing the displayed string
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AshLangManager_LanguageChanged(object sender, EventArgs e)
		{
			// Since we only need to update the displayed string, notify the control it needs to
			// revaluate the binding
			PropertyChangedEventHandler handler = PropertyChanged;
			// With no subscribers the change is simply dropped. The name raised must stay
			// "Translation", matching the property, or bound controls will not refresh.
			if (handler != null)
				handler(this, new PropertyChangedEventArgs("Translation"));
		}

		/// <summary>
		/// Get the translated version of the string, if the translation is not found, just use the default string
		/// </summary>
		public string Translation
		{
			get
			{
				try
				{
					// Any exception from the lookup falls back to the default wording, so the
					// binding never sees an error from this getter.
					return AshLangManager._(key, value);
				}
				catch (Exception)
				{
					return value;
				}
			}
		}

		/// <summary>
		/// Lets the control know it needs to revaluate the binding's value
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
