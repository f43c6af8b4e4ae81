/*
 * Contract for a translation source: offered languages, current selection and text lookup.
 */
using UniRx;

namespace Connect.Translation
{
    public interface ITranslationProvider
    {
        string[] SupportedLanguages { get; }
        ReactiveProperty<string> SelectedLanguage { get; }

        string Translate(string resource);
    }
}
