// Stand-in for GemBox.Document.DocumentModel and its load/save options (GemBox.Document is not
// served here): a document held in memory as sections, blocks, tables and bookmarks. Load and
// Save fail, because ComponentInfo accepts no licence key.
using System;
using System.Collections.Generic;

namespace GemBox.Document
{
    public class DocxLoadOptions
    {
    }

    public class SaveOptions
    {
    }

    [Flags]
    public enum PdfPermissions
    {
        None = 0,
        Print = 1,
        Modify = 2,
        CopyContent = 4,
    }

    public class PdfSaveOptions : SaveOptions
    {
        public PdfPermissions Permissions { get; set; }
    }

    public class DocumentModel
    {
        public BookmarkCollection Bookmarks { get; } = new BookmarkCollection();

        public SectionCollection Sections { get; } = new SectionCollection();

        public static DocumentModel Load(string path, DocxLoadOptions options)
        {
            throw ComponentInfo.Unlicensed();
        }

        public void Save(string path, SaveOptions options)
        {
            throw ComponentInfo.Unlicensed();
        }

        /// <summary>
        /// The elements of the given type in the document; with recursive, also those inside
        /// tables.
        /// </summary>
        public IEnumerable<Element> GetChildElements(bool recursive, ElementType elementType)
        {
            var found = new List<Element>();
            foreach (var section in Sections)
                Collect(section, recursive, elementType, found);
            return found;
        }

        private static void Collect(Element element, bool recursive, ElementType elementType, List<Element> found)
        {
            foreach (var child in element.Children())
            {
                if (child.ElementType == elementType)
                    found.Add(child);
                if (recursive || child is Section)
                    Collect(child, recursive, elementType, found);
            }
        }

        /// <summary>
        /// A copy of an element of another document, to be added to this one.
        /// </summary>
        public T Import<T>(T source, bool deepClone, bool useDestinationStyles) where T : Element
        {
            return (T)source.CloneElement(deepClone);
        }
    }
}
