/*
 * Shows a telegram mapping as a detail list view whose rows are built from the Dataset objects in
 * MappinglistData. Each edit (replace, insert, delete, move) first changes MappinglistData, then
 * transferToViewableList clears and rebuilds every row, and finally the edited row is selected
 * again. Choosing a row passes its Dataset to the owner through the callback. Rows are numbered in
 * 16-bit words from 50000, where each dataset uses size / 2 words. The same list can be saved to
 * and loaded from a command file with header lines, and written as HTML table rows.
 */
using System;
using System.Collections.Generic;
using System.Linq; //count
using System.Drawing;

using System.Windows.Forms;
using System.IO; //StreamReader, StreamWriter

namespace TelegramMapper
{
    class Mappinglist : ListView
    {
        /// <summary>
        /// Number shown for the first word, as the base to which word offsets are added.
        /// </summary>
        const int TelegramStartaddress = 50000;

        /// <summary>
        /// The model behind the view, whose order decides both row order and word addresses. Code
        /// that changes it directly must call transferToViewableList afterwards to update the
        /// display.
        /// </summary>
        public List<Dataset> MappinglistData;
        public string comment;

        public string application;
        public string handoff;
        public string protocol;
        public string packageversion;
        public string packagerelease;


        /// <summary>
        /// Receives a command together with a dataset or a text, used on selection and while
        /// loading a file.
        /// </summary>
        Action<callbackcommands, Dataset, string> callback;

        ColumnHeader columnHeaderAddress;
        ColumnHeader columnHeaderType;
        ColumnHeader columnHeaderSource;
        ColumnHeader columnHeaderFactorOffset;
        ColumnHeader columnHeaderSize;
        ColumnHeader columnHeaderEndianness;
        ColumnHeader columnHeaderComment;
        ColumnHeader columnHeaderWarning;

        /// <summary>
        /// Takes over the placeholder panel's position and size and hides it, so the list appears
        /// where the panel was laid out. Column headers are created before setWidth, because
        /// setWidth sets their widths.
        /// </summary>
        public Mappinglist(Panel placeholder, Action<callbackcommands, Dataset, string> callback_)
        {
            callback = callback_;
            comment = "";

            this.Location = placeholder.Location;
            this.Size = placeholder.Size;
            placeholder.Visible = false;


            this.Name = "Mappinglist";
            this.TabIndex = 0;
            this.UseCompatibleStateImageBehavior = false;
            this.View = View.Details;
            this.MultiSelect = false;
            this.FullRowSelect = true;
            this.HideSelection = false;
            this.Font = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.SelectedIndexChanged += new System.EventHandler(MySelectedIndexChanged);

            columnHeaderAddress = new ColumnHeader();
            columnHeaderType = new ColumnHeader();
            columnHeaderSource = new ColumnHeader();
            columnHeaderFactorOffset = new ColumnHeader();
            columnHeaderSize = new ColumnHeader();
            columnHeaderEndianness = new ColumnHeader();
            columnHeaderComment = new ColumnHeader();
            columnHeaderWarning = new ColumnHeader();

            //handle geometry
            setWidth(this.Size.Width);

            //set views
            columnHeaderAddress.Text = "Addr";
            columnHeaderType.Text = "Type";
            columnHeaderSource.Text = "Source";
            columnHeaderFactorOffset.Text = "Factor Offset";
            columnHeaderSize.Text = "Size";
            columnHeaderEndianness.Text = "Endianness";
            columnHeaderComment.Text = "Comment";
            columnHeaderWarning.Text = "Warning";

            //Column headers
            Columns.AddRange(new System.Windows.Forms.ColumnHeader[8] {
                columnHeaderAddress,
                columnHeaderType,
                columnHeaderSource,
                columnHeaderFactorOffset,
                columnHeaderSize,
                columnHeaderEndianness,
                columnHeaderComment,
                columnHeaderWarning
                });

            MappinglistData = new List<Dataset>();
        }

        /// <summary>
        /// Divides the width among the columns by integer percentages that add up to 97, so a
        /// little space is left over. For a width of 1000, Addr gets 50, Type 40 and Source 380.
        /// </summary>
        public void setWidth(int Width)
        {
            this.Width = Width;
            columnHeaderAddress.Width = Width * 5 / 100;
            columnHeaderType.Width = Width * 4 / 100;
            columnHeaderSource.Width = Width * 38 / 100;
            columnHeaderFactorOffset.Width = Width * 12 / 100;
            columnHeaderSize.Width = Width * 6 / 100;
            columnHeaderEndianness.Width = Width * 6 / 100;
            columnHeaderComment.Width = Width * 16 / 100;
            columnHeaderWarning.Width = Width * 10 / 100;
        }

        /// <summary>
        /// Reports the selection only when exactly one row is selected, which happens when a row is
        /// chosen or changed. Row indexes match MappinglistData indexes because each view item is
        /// built from the list in the same order.
        /// </summary>
        private void MySelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedIndices.Count == 1)
            {
                callback(callbackcommands.transportDataset, MappinglistData[SelectedIndices[0]], "");
            }
        }

        /// <summary>
        /// Rebuilds every row from MappinglistData, so any selection is lost and callers must set
        /// it again. Separator datasets get no address and do not move the word counter, and all
        /// their cells except the first are drawn black on light blue. For each other dataset, the
        /// first cell shows 50000 plus the words used so far. For example, datasets of size 2 and 4
        /// get 50000 and 50001, and the next one gets 50003.
        /// </summary>
        public void transferToViewableList()
        {
            Items.Clear();
            int wordaddress = 0;
            ListViewItem listitem;
            foreach (Dataset dataset in MappinglistData)
            {
                listitem = dataset.AsViewable();
                if(dataset.theType.nameForGUI == TypesEnum.SEPARATOR)
                {
                    // Needed so that the colors set on each cell are shown instead of the row's
                    // common style.
                    listitem.UseItemStyleForSubItems = false;
                    bool firstColumn = true;
                    foreach(ListViewItem.ListViewSubItem  subitem in listitem.SubItems)
                    {
                        if (firstColumn == false)
                        {
                            subitem.ForeColor = Color.Black;
                            subitem.BackColor = Color.LightBlue;
                        }
                        firstColumn = false;
                    }
                }
                else
                {
                    listitem.SubItems[0].Text = (TelegramStartaddress + wordaddress).ToString();
                    wordaddress += dataset.theSize.size / 2;
                }
                Items.Add(listitem);

            }
        }

        //replaces the dataset at the current position; if the list is empty, the dataset is added
        public void ReplaceDataset(Dataset theDataset)
        {
            if (MappinglistData.Count() == 0)
            {
                MappinglistData.Add(theDataset);
                transferToViewableList();

                Items[0].Selected = true;
                Items[0].EnsureVisible();
            }
            else
            {
                // Nothing happens when no row is selected.
                if (SelectedIndices.Count == 1)
                {
                    int index = SelectedIndices[0];
                    MappinglistData[index] = theDataset;
                    transferToViewableList();
                    Items[index].Selected = true;
                    Items[index].EnsureVisible();
                }
            }

        }

        //inserts a dataset at the current position or at the end; if nothing is selected, the dataset is appended
        public void InsertDataset(Dataset theDataset, bool atEnd)
        {
            int index;
            if (MappinglistData.Count() == 0)
            {
                index = 0;
                MappinglistData.Add(theDataset);
                transferToViewableList();
                Items[index].Selected = true;
                Items[index].EnsureVisible();
            }
            else
            {
                switch (SelectedIndices.Count)
                {
                    case 1:
                        if (atEnd)
                        {
                            index = MappinglistData.Count();
                            MappinglistData.Add(theDataset);
                        }
                        else
                        {
                            index = SelectedIndices[0];
                            MappinglistData.Insert(index, theDataset);
                        }

                        transferToViewableList();
                        Items[index].Selected = true;
                        Items[index].EnsureVisible();
                        break;

                    case 0:
                        index = 0;
                        MappinglistData.Add(theDataset);
                        transferToViewableList();
                        Items[index].Selected = true;
                        Items[index].EnsureVisible();
                        break;
                }
            }
        }

        public void InsertEmptyDataset()
        {
            // Default entry: a big-endian uint16 constant of value 0, noted as newly created,
            // placed before the selected row.
            Dataset newDataset = new Dataset(TypesEnum.infoFromGUI(TypesEnum.CONSTANT), TypesEndianness.infoFromGUI("Big endian"), TypesSizes.infoFromGUI("uint16"), "0", "", "", "newly created");

            InsertDataset(newDataset, false);
        }
        /// <summary>
        /// Removes the selected row and selects the row that now holds the same index. If the last
        /// row was removed, the new last row is selected. For example, removing index 2 of 3
        /// selects index 1. Nothing is selected once the list is empty.
        /// </summary>
        public void DeleteSelectedDataset()
        {
            if (SelectedIndices.Count == 1)
            {
                int index = SelectedIndices[0];
                MappinglistData.RemoveAt(SelectedIndices[0]);
                transferToViewableList();
                if (Items.Count > 0)
                {
                    if (index >= Items.Count)
                    {
                        index = Items.Count - 1;
                    }
                    Items[index].Selected = true;
                    Items[index].EnsureVisible();
                }
            }

        }

        /// <summary>
        /// Swaps the selected dataset with its neighbour, and the selection follows it. The bounds
        /// checks make moving up from the first row, or down from the last row, do nothing.
        /// </summary>
        public void moveDataset(bool up)
        {
            if (SelectedIndices.Count == 1)
            {
                int index = SelectedIndices[0];
                if (up == false)
                {
                    if (index >= 0 && index < MappinglistData.Count() - 1)
                    {
                        Dataset temp = MappinglistData[index];
                        MappinglistData[index] = MappinglistData[index + 1];
                        MappinglistData[index + 1] = temp;
                        transferToViewableList();
                        Items[index + 1].Selected = true;
                        Items[index + 1].EnsureVisible();
                    }
                }
                else
                {
                    if (index > 0 && index < MappinglistData.Count)
                    {
                        Dataset temp = MappinglistData[index];
                        MappinglistData[index] = MappinglistData[index - 1];
                        MappinglistData[index - 1] = temp;
                        transferToViewableList();
                        Items[index - 1].Selected = true;
                        Items[index - 1].EnsureVisible();
                    }
                }
            }

        }

        /// <summary>
        /// Turns each dataset into its file line and drops empty results, so those datasets are not
        /// written to the file.
        /// </summary>
        public List<string> asList()
        {
            List<string> result = new List<string>();
            string line;
            foreach (Dataset item in MappinglistData)
            {
                line = item.asFileLine();
                if (line != "")
                {
                    result.Add(line);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes six header lines in fixed order, then one line for each dataset. Fields that are
        /// null are written as the bare keyword. The file is created, or replaced if it exists.
        /// </summary>
        public void writeCommandlist(string filename)
        {
            using (StreamWriter stream = new StreamWriter(filename))
            {
                stream.WriteLine("#COMMENT "+comment);

                stream.WriteLine("#APPLICATION " + application);
                stream.WriteLine("#HANDOFF " + handoff);
                stream.WriteLine("#RELEASE " + packagerelease);
                stream.WriteLine("#PROTOCOL " + protocol);
                stream.WriteLine("#PACKAGE " + packageversion);


                foreach (string item in asList())
                {
                    stream.WriteLine(item);
                }
            }
        }

        /// <summary>
        /// Replaces the current contents with the file's datasets and returns the application name
        /// read from the file. The fields and view are only updated from comment and protocol
        /// lines.
        /// </summary>
        public string loadCommandlist(string filename)
        {
            string application = "";
            //set back

            MappinglistData.Clear();

            //load
            StreamReader stream = new StreamReader(System.IO.File.OpenRead(filename));
            while (!stream.EndOfStream)
            {
                // Lines are trimmed first, so indented header lines still match, and an empty
                // comment or protocol is left as the bare keyword.
                string line = stream.ReadLine().Trim();
                // A comment line with no text matches the bare keyword, and the comment becomes
                // empty. The value is stored and also passed to the owner through the callback.
                if (line == "#COMMENT" || line.StartsWith("#COMMENT "))
                {
                    comment = line.Substring("#COMMENT".Length).Trim();
                    callback(callbackcommands.transportComment, null, comment);
                }
                else if(line.StartsWith("#APPLICATION "))
                {
                    // Needs a trailing space after the keyword, so a bare #APPLICATION line falls
                    // through to the dataset parser instead.
                    application =line.Substring("#APPLICATION ".Length).Trim();
                }
                else if(line.StartsWith("#HANDOFF "))
                {
                }
                else if(line == "#PROTOCOL" || line.StartsWith("#PROTOCOL "))
                {
                    protocol = line.Substring("#PROTOCOL".Length).Trim();
                    callback(callbackcommands.transportProtocol, null, protocol);
                }
                else if(line.StartsWith("#PACKAGE ") || line.StartsWith("#RELEASE "))
                {
                }
                else
                {
                    // Any other line is treated as a dataset. Lines that Dataset.ParseLine rejects
                    // with null are dropped.
                    Dataset newDataset = Dataset.ParseLine(line);
                    if (newDataset != null)
                    {
                        MappinglistData.Add(newDataset);
                    }
                }
            }
            stream.Close();
            // Rebuilds the rows only after the whole file has been read.
            transferToViewableList();

            return application;
        }

        /// <summary>
        /// Appends one HTML row group per dataset, using the same base as the view. Here every
        /// dataset, separators included, advances the word counter by size / 2.
        /// </summary>
        public void HTMLTablebody(List<string> document)
        {
            int wordaddress = 0;
            foreach (Dataset dataset in MappinglistData)
            {
                dataset.asHTML(document,TelegramStartaddress+wordaddress);
                wordaddress += dataset.theSize.size / 2;
            }

        }


        /// <summary>
        /// True as soon as any dataset has a non-empty warning text.
        /// </summary>
        public bool hasWarning()
        {
            bool result = false;
            foreach (Dataset dataset in MappinglistData)
            {
                if(dataset.Warning !="")
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Total of size / 2 over all datasets, which is the number of words the telegram spans.
        /// </summary>
        public int  noOfWordAddresses()
        {
            int result = 0;
            foreach (Dataset dataset in MappinglistData)
            {
               result += dataset.theSize.size / 2;
            }
            return result;
        }
    }
}
