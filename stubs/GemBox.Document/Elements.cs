// Stand-in for the GemBox.Document content elements (GemBox.Document is not served here): sections
// holding blocks, paragraphs holding text, and bookmarks naming a paragraph's content.
using System.Collections.Generic;
using System.Linq;

namespace GemBox.Document
{
    public enum ElementType
    {
        Section,
        Paragraph,
        Table,
        TableRow,
        TableCell,
    }

    public abstract class Element
    {
        public abstract ElementType ElementType { get; }

        internal abstract IEnumerable<Element> Children();

        internal abstract Element CloneElement(bool deep);
    }

    public abstract class Block : Element
    {
    }

    public class BlockCollection : List<Block>
    {
        /// <summary>
        /// The block at the index, as the given type.
        /// </summary>
        public T Cast<T>(int index) where T : Block
        {
            return (T)this[index];
        }

        internal BlockCollection Clone(bool deep)
        {
            var copy = new BlockCollection();
            copy.AddRange(this.Select(b => (Block)b.CloneElement(deep)));
            return copy;
        }
    }

    public class Section : Element
    {
        public BlockCollection Blocks { get; private set; } = new BlockCollection();

        public override ElementType ElementType => ElementType.Section;

        internal override IEnumerable<Element> Children() => Blocks;

        internal override Element CloneElement(bool deep) => new Section { Blocks = Blocks.Clone(deep) };
    }

    public class SectionCollection : List<Section>
    {
    }

    public class Paragraph : Block
    {
        internal string Text = "";

        public ContentRange Content => new ContentRange(this);

        public override ElementType ElementType => ElementType.Paragraph;

        internal override IEnumerable<Element> Children() => Enumerable.Empty<Element>();

        internal override Element CloneElement(bool deep) => new Paragraph { Text = deep ? Text : "" };
    }

    /// <summary>
    /// The text of a paragraph.
    /// </summary>
    public class ContentRange
    {
        private readonly Paragraph _paragraph;

        internal ContentRange(Paragraph paragraph)
        {
            _paragraph = paragraph;
        }

        /// <summary>
        /// Puts the text in place of the range's content.
        /// </summary>
        public ContentRange LoadText(string text)
        {
            _paragraph.Text = text ?? "";
            return this;
        }

        public override string ToString() => _paragraph.Text;
    }

    public class Bookmark
    {
        private readonly Paragraph _paragraph;

        public Bookmark(string name, Paragraph paragraph)
        {
            Name = name;
            _paragraph = paragraph;
        }

        public string Name { get; }

        public ContentRange GetContent(bool includeBookmarkMarkers) => _paragraph.Content;
    }

    public class BookmarkCollection : List<Bookmark>
    {
        /// <summary>
        /// The bookmark with the name, or null.
        /// </summary>
        public Bookmark this[string name] => this.FirstOrDefault(b => b.Name == name);
    }
}
