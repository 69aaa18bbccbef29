/*
 * A WinForms panel that edits one dataset whose value is picked from the manager-value list,
 * together with size, endianness, a factor and offset pair, and a comment. The owner must call
 * setup to supply the callback and the type before any button is pressed. It must also call
 * setDynamicEnums before fillWithData, because the manager-value combo box starts empty.
 * fillWithData loads an existing Dataset into the controls. Each of the three buttons runs
 * isValid, shows the result in the diagnosis label and, only if it is empty, builds a new Dataset
 * and passes it to the callback with a pair of flags that differ per button; the static check
 * methods return "" for valid input or a warning text, so they can be used without an instance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelegramMapper
{
    public class UserControl_Analogmanager : UserControl
    {
        // -------------------------------------------------------------------------------------
        private Action<Dataset, bool, bool> callback;
        /// <summary>
        /// Set by setup and passed unchanged as the first argument of every Dataset the buttons
        /// build.
        /// </summary>
        private typesInfo theType;
        // -------------------------------------------------------------------------------------
        private System.ComponentModel.IContainer components = null;
        private ComboBox comboBoxSize;
        private ComboBox comboBoxEndianness;
        private Label labelControlName;
        /// <summary>
        /// Red text area that shows either the warning from the last button press or the Warning
        /// stored in a loaded Dataset; an empty text means no problem was found.
        /// </summary>
        private Label labelDiagnosis;
        private Button buttonReplace;
        /// <summary>
        /// Left empty by the constructor; its entries come only from setDynamicEnums.
        /// </summary>
        private ComboBox comboBoxAM;
        private Button buttonInsert;
        /// <summary>
        /// Factor and offset are kept as the raw text typed here; this class only checks them and
        /// never converts them to numbers.
        /// </summary>
        private TextBox textBoxMultiplier;
        private TextBox textBoxOffset;
        private Label labelTimes;
        private Label labelPlus;
        private TextBox textBoxComment;
        private Label labelComment;
        private Button buttonInsertAtEnd;
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public UserControl_Analogmanager()
        {
            // Must run first, since every line below writes to controls it creates.
            InitializeComponent();
            // label:
            labelControlName.Text = "AM Value";
            // size combo box:
            comboBoxSize.Items.AddRange(TypesSizes.GUIenum());
            // Both size and endianness boxes are DropDownList, so these defaults must be texts
            // from the lists just added; size starts at the first entry and endianness at the
            // second (index 1).
            comboBoxSize.Text = TypesSizes.GUIenum()[0];
            // Endianness combo box:
            comboBoxEndianness.Items.AddRange(TypesEndianness.GUIenum());
            comboBoxEndianness.Text = TypesEndianness.GUIenum()[1];
            // TF-values:
            textBoxMultiplier.Text = "1.0";
            // The defaults are stored as text, so a new entry starts as value times 1.0 plus 0.0,
            // the form shown by the * and + labels between the two boxes.
            textBoxOffset.Text = "0.0";
            // Comment:
            textBoxComment.Text = "";
        }
        // -------------------------------------------------------------------------------------
        public void setup(Action<Dataset, bool,bool> callback_, typesInfo theType_)
        {
            // general:
            callback = callback_;
            theType = theType_;
            // buttons:
            comboBoxSize.Location = new Point(comboBoxSize.Location.X, this.Size.Height - 4 - 2 * (comboBoxEndianness.Height + 2));
            // The size box also uses the endianness box's height for its row, so the two combo
            // boxes stack directly at the bottom left.
            comboBoxEndianness.Location = new Point(comboBoxEndianness.Location.X, this.Size.Height - 4 - (comboBoxEndianness.Height + 2));
            buttonReplace.Location = new Point(this.Size.Width - buttonReplace.Width - 8, this.Size.Height - 4 - (buttonInsertAtEnd.Height + 2));
            buttonInsert.Location = new Point(this.Size.Width - buttonInsert.Width - 8, this.Size.Height - 4 - 3 * (buttonInsertAtEnd.Height + 2));
            buttonInsertAtEnd.Location = new Point(this.Size.Width - buttonInsertAtEnd.Width - 8, this.Size.Height - 4 - 2 * (buttonInsertAtEnd.Height + 2));
        }
        // -------------------------------------------------------------------------------------
        public void setDynamicEnums()
        {
            // Cleared first, so a second package does not list the entries twice. Text is
            // set after AddRange because a DropDownList only accepts a text that matches an item.
            comboBoxAM.Items.Clear();
            comboBoxAM.Items.AddRange(ManagerValuesEnum.AMenum());
            comboBoxAM.Text = ManagerValuesEnum.AMenum()[0];
        }
        // -------------------------------------------------------------------------------------
        private string isValid()
        {
            // Factor is checked before offset and the first warning found is returned, so an
            // offset problem is reported only once the factor passes; "" means both passed.
            string result = check_Factor(textBoxMultiplier.Text);
            if (result != "")
            { return result;}
            result = check_Offset(textBoxOffset.Text);
            if (result != "")
            { return result; }
            return "";
        }
        // -------------------------------------------------------------------------------------
        public void fillWithData(Dataset theDataset)
        {
            // Every Text assigned to a DropDownList box here must match one of its items, and the
            // manager-value box has items only after setDynamicEnums.
            comboBoxSize.Text = theDataset.theSize.nameForGUI;
            comboBoxEndianness.Text = theDataset.theEndiannness.nameForGUI;
            textBoxComment.Text = theDataset.Comment;
            textBoxMultiplier.Text = theDataset.Factor;
            textBoxOffset.Text = theDataset.Offset;
            // Shows the stored warning instead of running isValid, so loading a dataset does not
            // validate it.
            labelDiagnosis.Text = theDataset.Warning;
            // The dataset holds the value in its file form; AMInfoFromFILE maps it to the entry
            // whose GUI name is selected.
            comboBoxAM.Text = ManagerValuesEnum.AMInfoFromFILE(theDataset.theValue).nameForGUI;
        }
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        private void buttonReplace_Click(object sender, EventArgs e)
        {
            // The result is written to the label even when empty, so a successful press also
            // clears an earlier warning.
            string warning = isValid();
            labelDiagnosis.Text = warning;
            // Only the first five characters of the selected manager entry are stored as the
            // value, so each entry text needs at least five characters. Replace passes false,
            // false as the two flags, Add passes true, false and Add at End passes true, true.
            if (warning == "") callback(new Dataset(theType, 
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text),
                                                        comboBoxAM.Text.Substring(0,5),
                                                        textBoxMultiplier.Text,                                                    
                                                        textBoxOffset.Text,
                                                        textBoxComment.Text), false, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsert_Click(object sender, EventArgs e)
        {
            string warning = isValid();
            labelDiagnosis.Text =  warning;
            // Same Dataset as Replace; only the first flag changes to true.
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text), 
                                                        comboBoxAM.Text.Substring(0, 5),
                                                        textBoxMultiplier.Text,
                                                        textBoxOffset.Text,
                                                        textBoxComment.Text), true, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsertAtEnd_Click(object sender, EventArgs e)
        {
            string warning = isValid();
            labelDiagnosis.Text = warning;
            // Both flags are true; otherwise identical to Add.
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text), 
                                                        comboBoxAM.Text.Substring(0, 5),
                                                        textBoxMultiplier.Text,
                                                        textBoxOffset.Text,
                                                        textBoxComment.Text), true, true);
        }
        // -------------------------------------------------------------------------------------
        /// <summary>returns "" if the value is ok, otherwise the warning</summary>
        public static string check_Value(string value)
        {
            // Any text that AMInfoFromFILE maps to Info_invalid is rejected. The warning quotes
            // the text and ends with a semicolon, so if "xyz" were not a known value the result
            // would be "invalid manager value <xyz>;".
            if (ManagerValuesEnum.AMInfoFromFILE(value) == ManagerValuesEnum.Info_invalid) return "invalid manager value <" + value + ">;";
            return "";
        }// check_Value
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public static string check_Factor(string factor)
        {
            // Factor rules live in UserControl_Index; this method only forwards, so this panel
            // accepts exactly the factor texts that class accepts.
            return UserControl_Index.check_Factor(factor);
        }// check_Factor
        // -------------------------------------------------------------------------------------
        public static string check_Offset(string Offset)
        {
            return UserControl_Index.check_Offset(Offset);
        }// check_Offset
        // -------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // components is non-null only if container-owned parts were added; the child controls
            // themselves are disposed by base.Dispose as members of Controls.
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
            this.comboBoxAM = new ComboBox();
            this.buttonInsert = new Button();
            this.textBoxMultiplier = new TextBox();
            this.textBoxOffset = new TextBox();
            this.labelTimes = new Label();
            this.labelPlus = new Label();
            this.textBoxComment = new TextBox();
            this.labelComment = new Label();
            this.buttonInsertAtEnd = new Button();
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
            this.labelControlName.Text = "Analogmanager";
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
            // comboBoxAM
            // 
            this.comboBoxAM.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxAM.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxAM.FormattingEnabled = true;
            this.comboBoxAM.Location = new Point(93, 88);
            this.comboBoxAM.Name = "comboBoxAM";
            this.comboBoxAM.Size = new Size(302, 26);
            this.comboBoxAM.TabIndex = 8;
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
            // UserControl_Analogmanager
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.buttonInsertAtEnd);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.labelPlus);
            this.Controls.Add(this.labelTimes);
            this.Controls.Add(this.textBoxOffset);
            this.Controls.Add(this.textBoxMultiplier);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.comboBoxAM);
            this.Controls.Add(this.labelDiagnosis);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.labelControlName);
            this.Controls.Add(this.comboBoxEndianness);
            this.Controls.Add(this.comboBoxSize);
            this.Name = "UserControl_Analogmanager";
            this.Size = new Size(780, 604);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // -------------------------------------------------------------------------------------
    }
}
