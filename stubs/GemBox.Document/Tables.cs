// Stand-in for GemBox.Document.Tables (GemBox.Document is not served here): a table as rows of
// cells, each cell holding blocks.
using System.Collections.Generic;
using System.Linq;

namespace GemBox.Document.Tables
{
    /// <summary>
    /// Holds only rows of cells: GemBox.Document's Table also has columns and table formatting,
    /// which this stub neither stores nor copies when cloning.
    /// </summary>
    public class Table : Block
    {
        public TableRowCollection Rows { get; private set; } = new TableRowCollection();

        public override ElementType ElementType => ElementType.Table;

        internal override IEnumerable<Element> Children() => Rows;

        internal override Element CloneElement(bool deep)
        {
            var copy = new Table();
            if (deep)
                copy.Rows.AddRange(Rows.Select(r => r.Clone(true)));
            return copy;
        }
    }

    public class TableRowCollection : List<TableRow>
    {
    }

    public class TableRow : Element
    {
        public List<TableCell> Cells { get; private set; } = new List<TableCell>();

        public override ElementType ElementType => ElementType.TableRow;

        internal override IEnumerable<Element> Children() => Cells;

        public TableRow Clone(bool cloneContent)
        {
            return new TableRow { Cells = Cells.Select(c => (TableCell)c.CloneElement(cloneContent)).ToList() };
        }

        internal override Element CloneElement(bool deep) => Clone(deep);
    }

    public class TableCell : Element
    {
        public BlockCollection Blocks { get; private set; } = new BlockCollection();

        public override ElementType ElementType => ElementType.TableCell;

        internal override IEnumerable<Element> Children() => Blocks;

        internal override Element CloneElement(bool deep) => new TableCell { Blocks = Blocks.Clone(deep) };
    }
}
