/*
 * A WinForms panel where the user enters a database index, a factor and an offset, has them
 * checked, and passes a Dataset built from the inputs to a callback. The constructor fills the
 * size and endianness lists and sets defaults; setup must run before any button is pressed,
 * because send calls the stored callback and also places the lower controls from the current Size.
 * Each of the three buttons goes through send, which joins the warnings of the three static checks
 * and calls the callback only when that text is empty. Typing in the search box refills the list
 * from the database, picking a row copies its index into the index box, and fillWithData loads an
 * existing Dataset back into the fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;

namespace TelegramMapper
{
    /// <summary>
    /// Entry panel for one database index with factor and offset. Each button validates the input
    /// and hands a new Dataset to the callback given in setup. The search box lists the database
    /// entries whose descript_00 starts with the typed text.
    /// </summary>
    public class UserControl_Index : UserControl
    {
        // -------------------------------------------------------------------------------------
        private Action<Dataset, bool, bool> callback;
        /// <summary>
        /// Passed unchanged as the first argument of every Dataset that send builds.
        /// </summary>
        private typesInfo theType;
        /// <summary>
        /// Holds the last search result in the same order as the list box rows, so a selected row's
        /// position indexes it directly; replaced on every change of the search text.
        /// </summary>
        private List<IndexAndText> searchResult = new List<IndexAndText>();
        // -------------------------------------------------------------------------------------
        private System.ComponentModel.IContainer components = null;
        private ComboBox comboBoxSize;
        private ComboBox comboBoxEndianness;
        private Label labelControlName;
        private Label labelDiagnosis;
        private Button buttonReplace;
        private TextBox textBoxIndex;
        private Button buttonInsert;
        private TextBox textBoxMultiplier;
        private TextBox textBoxOffset;
        private Label labelIndex;
        private Label labelTimes;
        private Label labelPlus;
        private TextBox textBoxComment;
        private Label labelComment;
        private Button buttonInsertAtEnd;
        private Label labelSearch;
        private TextBox textBoxSearch;
        private ListBox listBoxSearch;
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public UserControl_Index()
        {
            InitializeComponent();
            // label:
            labelControlName.Text = "Index";
            // size combo box:
            comboBoxSize.Items.AddRange(TypesSizes.GUIenum());
            // Both combo boxes are DropDownList, so the defaults are taken from the same GUIenum
            // arrays that fill them: the first size entry here, the second endianness entry below.
            comboBoxSize.Text = TypesSizes.GUIenum()[0];
            // Endianness combo box:
            comboBoxEndianness.Items.AddRange(TypesEndianness.GUIenum());
            comboBoxEndianness.Text = TypesEndianness.GUIenum()[1];
            // TF-values:
            textBoxMultiplier.Text = "1.0";
            // These defaults pass check_Factor and check_Offset, so only a valid index is needed
            // before a button sends.
            textBoxOffset.Text = "0.0";
            // Comment:
            textBoxComment.Text = "";
        }
        // -------------------------------------------------------------------------------------
        public void setup(Action<Dataset, bool, bool> callback_, typesInfo theType_)
        {
            // general:
            callback = callback_;
            theType = theType_;
            // buttons, laid out from the current Size as in the analog panel:
            comboBoxSize.Location = new Point(comboBoxSize.Location.X, this.Size.Height - 4 - 2 * (comboBoxEndianness.Height + 2));
            comboBoxEndianness.Location = new Point(comboBoxEndianness.Location.X, this.Size.Height - 4 - (comboBoxEndianness.Height + 2));
            // Buttons sit 8 pixels from the right edge (780-115-8=657 with designer sizes);
            // Replace takes the bottom row, Add at End the one above, and Add the third, so with
            // 30 pixel buttons they land at 568, 536 and 504.
            buttonReplace.Location = new Point(this.Size.Width - buttonReplace.Width - 8, this.Size.Height - 4 - (buttonInsertAtEnd.Height + 2));
            buttonInsert.Location = new Point(this.Size.Width - buttonInsert.Width - 8, this.Size.Height - 4 - 3 * (buttonInsertAtEnd.Height + 2));
            buttonInsertAtEnd.Location = new Point(this.Size.Width - buttonInsertAtEnd.Width - 8, this.Size.Height - 4 - 2 * (buttonInsertAtEnd.Height + 2));
        }
        // -------------------------------------------------------------------------------------
        private string isValid()
        {
            // Each check returns "" or a message ending in ';', so an empty result means all three
            // passed, and several failures appear together in the order index, factor, offset.
            return check_Value(textBoxIndex.Text) + check_Factor(textBoxMultiplier.Text) + check_Offset(textBoxOffset.Text);
        }
        // -------------------------------------------------------------------------------------
        public void fillWithData(Dataset theDataset)
        {
            comboBoxSize.Text = theDataset.theSize.nameForGUI;
            comboBoxEndianness.Text = theDataset.theEndiannness.nameForGUI;
            textBoxComment.Text = theDataset.Comment;
            textBoxIndex.Text = theDataset.theValue;
            textBoxMultiplier.Text = theDataset.Factor;
            textBoxOffset.Text = theDataset.Offset;
            // Shows the warning stored in the dataset instead of re-running the checks, so the
            // label matches the loaded data until a button is pressed.
            labelDiagnosis.Text = theDataset.Warning;
        }
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        /// <summary>Replace passes false, false; Add passes true, false; Add at End passes true, true.</summary>
        private void send(bool insert, bool atEnd)
        {
            // The label is always overwritten, so a successful send clears an earlier warning.
            string warning = isValid();
            labelDiagnosis.Text = warning;
            // On any warning nothing is sent; the user sees the message and the callback is not
            // called. Text fields are passed as typed, not as parsed numbers.
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text),
                                                        textBoxIndex.Text,
                                                        textBoxMultiplier.Text,
                                                        textBoxOffset.Text,
                                                        textBoxComment.Text), insert, atEnd);
        }
        // -------------------------------------------------------------------------------------
        private void buttonReplace_Click(object sender, EventArgs e)
        {
            send(false, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsert_Click(object sender, EventArgs e)
        {
            send(true, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsertAtEnd_Click(object sender, EventArgs e)
        {
            send(true, true);
        }
        // -------------------------------------------------------------------------------------
        private void textBoxSearch_TextChanged(object sender, EventArgs e)
        {
            // Fewer than two characters give no result.
            searchResult = ParseManagers.theDatabase.find_per_Descript_00_start(textBoxSearch.Text);
            // Cleared before refilling so that list rows and searchResult entries stay aligned
            // index for index.
            listBoxSearch.Items.Clear();
            foreach (IndexAndText found in searchResult)
            {
                // Each row shows the index, then text[1], then text[0] in parentheses.
                listBoxSearch.Items.Add(found.index + ": " + found.text[1] + " (" + found.text[0] + ")");
            }
        }
        // -------------------------------------------------------------------------------------
        private void listBoxSearch_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, for instance after the list is cleared,
            // and that case must not index searchResult.
            if (listBoxSearch.SelectedIndex >= 0) textBoxIndex.Text = searchResult[listBoxSearch.SelectedIndex].index;
        }
        // -------------------------------------------------------------------------------------
        /// <summary>returns "" if the index is in the loaded database, otherwise the warning</summary>
        public static string check_Value(string value)
        {
            // findDescript gives "NOTFOUND" texts for an index the database does not hold.
            if (ParseManagers.theDatabase.findDescript(value)[0] == "NOTFOUND") return "index <" + value + "> not in database;";
            // The index exists in the loaded database, so there is nothing to report.
            return "";
        }// check_Value
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public static string check_Factor(string factor)
        {
            // A number, so no blank (the file line is split on blanks) and no '#' (it starts the
            // comment) can shift the line when it is read back.
            float value;
            // Only the pass or fail result is used; the parsed value is thrown away and the
            // original text is what send stores.
            if (!validSingleString(factor, out value)) return "invalid factor <" + factor + ">;";
            return "";
        }// check_Factor
        // -------------------------------------------------------------------------------------
        public static string check_Offset(string Offset)
        {
            float value;
            // Same rules as the factor: "0.0" and "-3.5e2" pass, "" or "1,5" fail.
            if (!validSingleString(Offset, out value)) return "invalid offset <" + Offset + ">;";
            return "";
        }// check_Offset
        // -------------------------------------------------------------------------------------
        /// <summary>true for a single-precision number written with '.' as the decimal point,
        /// whatever the machine's culture; blanks and thousands separators are not allowed</summary>
        public static bool validSingleString(string s, out float value)
        {
            // With only sign, decimal point and exponent allowed, "-1.25", "+2" and "4e-3" parse,
            // while " 1.5" with a blank, "1,000" and "" return false; the invariant culture keeps
            // '.' as the separator on every machine.
            return float.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out value);
        }// validSingleString
        // -------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Standard pattern: components are disposed only on an explicit Dispose, not from a
            // finalizer, and base.Dispose always runs afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        // -------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.comboBoxSize = new ComboBox();
            this.comboBoxEndianness = new ComboBox();
            this.labelControlName = new Label();
            this.labelDiagnosis = new Label();
            this.buttonReplace = new Button();
            this.textBoxIndex = new TextBox();
            this.buttonInsert = new Button();
            this.textBoxMultiplier = new TextBox();
            this.textBoxOffset = new TextBox();
            this.labelIndex = new Label();
            this.labelTimes = new Label();
            this.labelPlus = new Label();
            this.textBoxComment = new TextBox();
            this.labelComment = new Label();
            this.buttonInsertAtEnd = new Button();
            this.labelSearch = new Label();
            this.textBoxSearch = new TextBox();
            this.listBoxSearch = new ListBox();
            this.SuspendLayout();
            // 
            // comboBoxSize
            // 
            this.comboBoxSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSize.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxSize.FormattingEnabled = true;
            this.comboBoxSize.Location = new Point(8, 155);
            this.comboBoxSize.Name = "comboBoxSize";
            this.comboBoxSize.Size = new Size(121, 26);
            this.comboBoxSize.TabIndex = 2;
            // 
            // comboBoxEndianness
            // 
            this.comboBoxEndianness.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEndianness.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxEndianness.FormattingEnabled = true;
            this.comboBoxEndianness.Location = new Point(8, 185);
            this.comboBoxEndianness.Name = "comboBoxEndianness";
            this.comboBoxEndianness.Size = new Size(121, 26);
            this.comboBoxEndianness.TabIndex = 3;
            // 
            // labelControlName
            // 
            this.labelControlName.AutoSize = true;
            this.labelControlName.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelControlName.Location = new Point(3, 0);
            this.labelControlName.Name = "labelControlName";
            this.labelControlName.Size = new Size(124, 18);
            this.labelControlName.TabIndex = 4;
            this.labelControlName.Text = "Index";
            // 
            // labelDiagnosis
            // 
            this.labelDiagnosis.BackColor = SystemColors.ControlLight;
            this.labelDiagnosis.BorderStyle = BorderStyle.Fixed3D;
            this.labelDiagnosis.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelDiagnosis.ForeColor = Color.Red;
            this.labelDiagnosis.Location = new Point(3, 21);
            this.labelDiagnosis.Name = "labelDiagnosis";
            this.labelDiagnosis.Size = new Size(536, 23);
            this.labelDiagnosis.TabIndex = 7;
            // 
            // buttonReplace
            // 
            this.buttonReplace.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonReplace.Location = new Point(522, 345);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new Size(115, 30);
            this.buttonReplace.TabIndex = 6;
            this.buttonReplace.Text = "Replace";
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new EventHandler(this.buttonReplace_Click);
            // 
            // textBoxIndex
            // 
            this.textBoxIndex.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxIndex.Location = new Point(93, 88);
            this.textBoxIndex.Name = "textBoxIndex";
            this.textBoxIndex.Size = new Size(109, 24);
            this.textBoxIndex.TabIndex = 8;
            // 
            // buttonInsert
            // 
            this.buttonInsert.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonInsert.Location = new Point(522, 374);
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.Size = new Size(115, 30);
            this.buttonInsert.TabIndex = 9;
            this.buttonInsert.Text = "Add";
            this.buttonInsert.UseVisualStyleBackColor = true;
            this.buttonInsert.Click += new EventHandler(this.buttonInsert_Click);
            // 
            // textBoxMultiplier
            // 
            this.textBoxMultiplier.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMultiplier.Location = new Point(93, 126);
            this.textBoxMultiplier.Name = "textBoxMultiplier";
            this.textBoxMultiplier.Size = new Size(109, 24);
            this.textBoxMultiplier.TabIndex = 10;
            // 
            // textBoxOffset
            // 
            this.textBoxOffset.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxOffset.Location = new Point(246, 125);
            this.textBoxOffset.Name = "textBoxOffset";
            this.textBoxOffset.Size = new Size(121, 24);
            this.textBoxOffset.TabIndex = 11;
            // 
            // labelIndex
            // 
            this.labelIndex.AutoSize = true;
            this.labelIndex.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelIndex.Location = new Point(3, 91);
            this.labelIndex.Name = "labelIndex";
            this.labelIndex.Size = new Size(44, 18);
            this.labelIndex.TabIndex = 17;
            this.labelIndex.Text = "Index";
            // 
            // labelTimes
            // 
            this.labelTimes.AutoSize = true;
            this.labelTimes.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelTimes.Location = new Point(62, 124);
            this.labelTimes.Name = "labelTimes";
            this.labelTimes.Size = new Size(23, 29);
            this.labelTimes.TabIndex = 12;
            this.labelTimes.Text = "*";
            // 
            // labelPlus
            // 
            this.labelPlus.AutoSize = true;
            this.labelPlus.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelPlus.Location = new Point(217, 124);
            this.labelPlus.Name = "labelPlus";
            this.labelPlus.Size = new Size(24, 25);
            this.labelPlus.TabIndex = 13;
            this.labelPlus.Text = "+";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxComment.Location = new Point(93, 52);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new Size(446, 24);
            this.textBoxComment.TabIndex = 14;
            // 
            // labelComment
            // 
            this.labelComment.AutoSize = true;
            this.labelComment.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelComment.Location = new Point(3, 55);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new Size(74, 18);
            this.labelComment.TabIndex = 15;
            this.labelComment.Text = "Comment";
            // 
            // buttonInsertAtEnd
            // 
            this.buttonInsertAtEnd.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonInsertAtEnd.Location = new Point(522, 403);
            this.buttonInsertAtEnd.Name = "buttonInsertAtEnd";
            this.buttonInsertAtEnd.Size = new Size(115, 30);
            this.buttonInsertAtEnd.TabIndex = 16;
            this.buttonInsertAtEnd.Text = "Add at End";
            this.buttonInsertAtEnd.UseVisualStyleBackColor = true;
            this.buttonInsertAtEnd.Click += new EventHandler(this.buttonInsertAtEnd_Click);
            // 
            // labelSearch
            // 
            this.labelSearch.AutoSize = true;
            this.labelSearch.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelSearch.Location = new Point(140, 163);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new Size(54, 18);
            this.labelSearch.TabIndex = 18;
            this.labelSearch.Text = "Search";
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSearch.Location = new Point(200, 160);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new Size(339, 24);
            this.textBoxSearch.TabIndex = 19;
            this.textBoxSearch.TextChanged += new EventHandler(this.textBoxSearch_TextChanged);
            // 
            // listBoxSearch
            // 
            this.listBoxSearch.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.listBoxSearch.Location = new Point(140, 190);
            this.listBoxSearch.Name = "listBoxSearch";
            this.listBoxSearch.Size = new Size(399, 112);
            this.listBoxSearch.TabIndex = 20;
            this.listBoxSearch.SelectedIndexChanged += new EventHandler(this.listBoxSearch_SelectedIndexChanged);
            // 
            // UserControl_Index
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.listBoxSearch);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.labelSearch);
            this.Controls.Add(this.buttonInsertAtEnd);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.labelPlus);
            this.Controls.Add(this.labelTimes);
            this.Controls.Add(this.labelIndex);
            this.Controls.Add(this.textBoxOffset);
            this.Controls.Add(this.textBoxMultiplier);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.textBoxIndex);
            this.Controls.Add(this.labelDiagnosis);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.labelControlName);
            this.Controls.Add(this.comboBoxEndianness);
            this.Controls.Add(this.comboBoxSize);
            this.Name = "UserControl_Index";
            this.Size = new Size(780, 604);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // -------------------------------------------------------------------------------------
    }
}
