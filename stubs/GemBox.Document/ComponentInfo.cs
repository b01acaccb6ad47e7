// Stand-in for GemBox.Document.ComponentInfo (GemBox.Document is not served here and needs a
// licence): SetLicense accepts no key, so the component stays unlicensed and every load or save
// of a document fails.
using System;

namespace GemBox.Document
{
    public static class ComponentInfo
    {
        /// <summary>
        /// This stand-in has no licence to give: no key is accepted.
        /// </summary>
        public static void SetLicense(string serialKey)
        {
        }

        internal static Exception Unlicensed()
        {
            return new InvalidOperationException("GemBox.Document: компонент не лицензирован, загрузка и сохранение документов недоступны.");
        }
    }
}
