/*
 * A WinForms panel edits one word of sixteen logic manager bits, plus its size, endianness and
 * comment, and turns them into a Dataset. The owner calls setup to pass the callback and type and
 * to place the buttons, and setDynamicEnums to fill each bit's list; fillWithData loads an
 * existing Dataset into the boxes. value() joins the sixteen selections into one '_'-separated
 * string and check_Value validates it. send builds a Dataset only when the warning is empty,
 * passing the pressed button's insert and at-end flags. InitializeComponent builds the bit boxes
 * in code, four bits to a row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelegramMapper
{
    /// <summary>
    /// Entry panel for one word of sixteen logic manager bits. Each button validates the input and
    /// hands a new Dataset to the callback given in setup.
    /// </summary>
    public class UserControl_Logicmanager : UserControl
    {
        // -------------------------------------------------------------------------------------
        private Action<Dataset, bool, bool> callback;
        /// <summary>
        /// Like callback, this is set only by setup, so setup must run before any button is
        /// pressed; send passes it unchanged as the new Dataset's type.
        /// </summary>
        private typesInfo theType;
        // -------------------------------------------------------------------------------------
        private System.ComponentModel.IContainer components = null;
        private ComboBox comboBoxSize;
        private ComboBox comboBoxEndianness;
        private Label labelControlName;
        private Label labelDiagnosis;
        private Button buttonReplace;
        private Button buttonInsert;
        private TextBox textBoxComment;
        private Label labelComment;
        private Button buttonInsertAtEnd;
        /// <summary>
        /// Element i edits bit i. value() and fillWithData store it at token 15 - i, so the text
        /// reads from bit 15 down to bit 0.
        /// </summary>
        private ComboBox[] comboBoxBits;
        private Label[] labelBits;
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public UserControl_Logicmanager()
        {
            // Must come first, because the labels and combo boxes used below are created there.
            InitializeComponent();
            // label:
            labelControlName.Text = "LM Values";
            // size combo box; a word of bits defaults to uint16:
            comboBoxSize.Items.AddRange(TypesSizes.GUIenum());
            // Both lists start on their second entry, index 1. The bit lists stay empty until
            // setDynamicEnums fills them.
            comboBoxSize.Text = TypesSizes.GUIenum()[1];
            // Endianness combo box:
            comboBoxEndianness.Items.AddRange(TypesEndianness.GUIenum());
            comboBoxEndianness.Text = TypesEndianness.GUIenum()[1];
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
            // Buttons are right-aligned 8 pixels from the edge, e.g. X = 780 - 115 - 8 = 657. They
            // are stacked with Add highest, Add at End in the middle and Replace lowest; with
            // 30-pixel buttons their Y values are 504, 536 and 568. The size used is the one the
            // panel has when setup is called.
            buttonReplace.Location = new Point(this.Size.Width - buttonReplace.Width - 8, this.Size.Height - 4 - (buttonInsertAtEnd.Height + 2));
            buttonInsert.Location = new Point(this.Size.Width - buttonInsert.Width - 8, this.Size.Height - 4 - 3 * (buttonInsertAtEnd.Height + 2));
            buttonInsertAtEnd.Location = new Point(this.Size.Width - buttonInsertAtEnd.Width - 8, this.Size.Height - 4 - 2 * (buttonInsertAtEnd.Height + 2));
        }
        // -------------------------------------------------------------------------------------
        public void setDynamicEnums()
        {
            // Each bit lists INVALID (an unused bit) and the logic manager entries. The lists are
            // cleared first, so a second package does not list the entries twice.
            foreach (ComboBox comboBoxBit in comboBoxBits)
            {
                comboBoxBit.Items.Clear();
                comboBoxBit.Items.Add(ManagerValuesEnum.Info_invalid.nameForGUI);
                comboBoxBit.Items.AddRange(ManagerValuesEnum.LMenum());
                // Every bit starts as INVALID, which value() turns into the invalid file token.
                comboBoxBit.Text = ManagerValuesEnum.Info_invalid.nameForGUI;
            }
        }
        // -------------------------------------------------------------------------------------
        /// <summary>
        /// The tokens for bits 15 down to 0 joined by '_': the first five characters of the chosen
        /// entry, "xx.xx" for INVALID (dataset.cs reads them back the same way).
        /// </summary>
        private string value()
        {
            // Filled in reverse: bit 0 goes to tokens[15], the last token, and bit 15 to
            // tokens[0].
            string[] tokens = new string[16];
            for (int i = 0; i < 16; i++)
            {
                // A chosen entry contributes only its first five characters, so check_Value
                // accepts it only if those five characters form a token that LMInfoFromFILE knows.
                if (comboBoxBits[i].Text == ManagerValuesEnum.Info_invalid.nameForGUI) tokens[15 - i] = ManagerValuesEnum.Info_invalid.nameForFILE;
                else tokens[15 - i] = comboBoxBits[i].Text.Substring(0, 5);
            }
            // Sixteen tokens joined give the string that check_Value splits on '_' and counts.
            return string.Join("_", tokens);
        }
        // -------------------------------------------------------------------------------------
        public void fillWithData(Dataset theDataset)
        {
            // Size, endianness, comment and the stored warning are shown as the Dataset holds
            // them; the bits follow only if its value splits into exactly sixteen tokens.
            comboBoxSize.Text = theDataset.theSize.nameForGUI;
            comboBoxEndianness.Text = theDataset.theEndiannness.nameForGUI;
            textBoxComment.Text = theDataset.Comment;
            labelDiagnosis.Text = theDataset.Warning;
            // "xx.xx" and unknown tokens show as INVALID.
            string[] tokens = theDataset.theValue.Split('_');
            // Otherwise every bit box keeps its previous selection.
            if (tokens.Length == 16)
            {
                for (int i = 0; i < 16; i++)
                {
                    // Same reversed index as value(): the last token sets bit 0 and the first sets
                    // bit 15.
                    comboBoxBits[i].Text = ManagerValuesEnum.LMInfoFromFILE(tokens[15 - i]).nameForGUI;
                }
            }
        }
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        /// <summary>Replace passes false, false; Add passes true, false; Add at End passes true, true.</summary>
        private void send(bool insert, bool atEnd)
        {
            // value() is called again for the Dataset; both calls read the same boxes and give the
            // same string.
            string warning = check_Value(value());
            // The label is overwritten on every press, so an earlier warning clears once the value
            // passes.
            labelDiagnosis.Text = warning;
            // Only an empty warning lets the callback run; otherwise it is not called. Size and
            // endianness are looked up from the names shown in their boxes.
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text),
                                                        value(),
                                                        "", // not relevant here
                                                        "", // not relevant here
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
        /// <summary>returns "" if the value is sixteen known tokens joined by '_', otherwise the warning</summary>
        public static string check_Value(string value)
        {
            string[] tokens = value.Split('_');
            // A wrong count stops at once, and the warning quotes the whole value, e.g. for a
            // value of 15 tokens.
            if (tokens.Length != 16) return "16 manager values expected <" + value + ">;";
            foreach (string token in tokens)
            {
                // Each token must be the invalid file token itself or one that LMInfoFromFILE maps
                // to something other than Info_invalid. Only the first bad token is reported.
                if (token != ManagerValuesEnum.Info_invalid.nameForFILE && ManagerValuesEnum.LMInfoFromFILE(token) == ManagerValuesEnum.Info_invalid) return "invalid manager value <" + token + ">;";
            }
            // An empty string means valid; send treats any other text as a warning to show.
            return "";
        }// check_Value
        // -------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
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
            this.buttonInsert = new Button();
            this.textBoxComment = new TextBox();
            this.labelComment = new Label();
            this.buttonInsertAtEnd = new Button();
            this.comboBoxBits = new ComboBox[16];
            this.labelBits = new Label[16];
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
            this.labelControlName.Text = "Logicmanager";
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
            // labelBits[i] and comboBoxBits[i]: bit i, four bits a row from bit 0
            // 
            for (int i = 0; i < 16; i++)
            {
                this.labelBits[i] = new Label();
                this.labelBits[i].Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.labelBits[i].Location = new Point(3 + 165 * (i % 4), 91 + 30 * (i / 4));
                this.labelBits[i].Name = "labelBit" + i.ToString("00");
                this.labelBits[i].Size = new Size(35, 18);
                this.labelBits[i].Text = "#" + i.ToString("00");
                this.comboBoxBits[i] = new ComboBox();
                this.comboBoxBits[i].DropDownStyle = ComboBoxStyle.DropDownList;
                this.comboBoxBits[i].DropDownWidth = 300;
                this.comboBoxBits[i].Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.comboBoxBits[i].Location = new Point(38 + 165 * (i % 4), 88 + 30 * (i / 4));
                this.comboBoxBits[i].Name = "comboBoxBit" + i.ToString("00");
                this.comboBoxBits[i].Size = new Size(125, 26);
                this.comboBoxBits[i].TabIndex = 17 + i;
                this.Controls.Add(this.labelBits[i]);
                this.Controls.Add(this.comboBoxBits[i]);
            }
            // 
            // UserControl_Logicmanager
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.buttonInsertAtEnd);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.labelDiagnosis);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.labelControlName);
            this.Controls.Add(this.comboBoxEndianness);
            this.Controls.Add(this.comboBoxSize);
            this.Name = "UserControl_Logicmanager";
            this.Size = new Size(780, 604);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // -------------------------------------------------------------------------------------
    }
}
