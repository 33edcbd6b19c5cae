// Stand-in for I2 Localization (I2.Loc: LocalizationManager, Localize, SetLanguage): terms translate through per-language dictionaries the host may fill; a missing translation is the term itself.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public const string DefaultLanguage = "English";

        // language name -> (term -> translation)
        public static readonly Dictionary<string, Dictionary<string, string>> Languages = NewLanguages();

        static string currentLanguage = DefaultLanguage;

        static LocalizationManager()
        {
            Host.Resetting += () =>
            {
                Languages.Clear();
                foreach (var kv in NewLanguages()) Languages.Add(kv.Key, kv.Value);
                currentLanguage = DefaultLanguage;
            };
        }

        static Dictionary<string, Dictionary<string, string>> NewLanguages() =>
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase) { { DefaultLanguage, new Dictionary<string, string>() } };

        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                string supported = GetSupportedLanguage(value);
                if (supported == null || supported == currentLanguage) return;
                currentLanguage = supported;
                foreach (var localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
            }
        }

        /// <summary>
        /// Initialize and SkipDisabled are ignored, so every language in Languages counts as
        /// present; the real manager can leave out disabled languages.
        /// </summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true) =>
            GetSupportedLanguage(Language, AllowDiscartingRegion) != null;

        static string GetSupportedLanguage(string language, bool allowDiscartingRegion = true)
        {
            if (string.IsNullOrEmpty(language)) return null;
            foreach (var name in Languages.Keys)
                if (string.Equals(name, language, StringComparison.OrdinalIgnoreCase)) return name;
            if (!allowDiscartingRegion) return null;
            string bare = WithoutRegion(language);
            foreach (var name in Languages.Keys)
                if (string.Equals(WithoutRegion(name), bare, StringComparison.OrdinalIgnoreCase)) return name;
            return null;
        }

        static string WithoutRegion(string language)
        {
            int cut = language.IndexOfAny(new[] { '(', '[' });
            return (cut < 0 ? language : language.Substring(0, cut)).Trim();
        }

        public static string GetTranslation(string Term) =>
            Term != null && Languages.TryGetValue(currentLanguage, out var terms) && terms.TryGetValue(Term, out var translation) ? translation : Term;
    }

    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = "";

        public string Term { get => mTerm; set => SetTerm(value); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        void OnEnable() => OnLocalize();

        // Puts the translation into the Text or TextMeshPro on this object.
        public void OnLocalize(bool Force = false)
        {
            // Only Text and TextMeshPro targets are filled, TextMeshPro first, and Force is
            // ignored; the real Localize drives many more kinds of component.
            if (string.IsNullOrEmpty(mTerm)) return;
            string translation = LocalizationManager.GetTranslation(mTerm);
            var tmp = GetComponent<TMP_Text>();
            if (tmp != null) { tmp.text = translation; return; }
            var text = GetComponent<Text>();
            if (text != null) text.text = translation;
        }
    }

    public class SetLanguage : MonoBehaviour
    {
        public string _Language;
        // The project's own mark shown on the button of the current language.
        public GameObject mark;

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language)) LocalizationManager.CurrentLanguage = _Language;
        }

        // Project addition: marks this button as the current language's and unmarks its sibling buttons.
        public void SetFlags()
        {
            var parent = transform.parent;
            if (parent != null)
                foreach (var other in parent.GetComponentsInChildren<SetLanguage>())
                    if (other != this && other.mark != null) other.mark.SetActive(false);
            if (mark != null) mark.SetActive(true);
        }
    }
}
