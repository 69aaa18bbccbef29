/*
 * A WinForms panel that edits one constant dataset: a number typed as text, its size and
 * endianness, and a comment. setup must supply the callback and the type before any button is
 * pressed, and fillWithData loads an existing Dataset. Each button validates the text against the
 * currently selected size and shows the result in the diagnosis label. Only when that result is
 * empty does it pass a new Dataset with empty factor and offset to the callback, along with two
 * flags that differ per button; check_Value is static and returns "" or a warning, so it can be
 * used without an instance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelegramMapper
{
    public class UserControl_Constant : UserControl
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
        private Label labelControlName;
        private ComboBox comboBoxSize;
        private ComboBox comboBoxEndianness;
        /// <summary>
        /// Holds the constant as raw text, which is stored in the Dataset unchanged once
        /// check_Value accepts it.
        /// </summary>
        private TextBox textBoxValue;
        private Button buttonReplace;
        private Label labelDiagnosis;
        private Label labelValue;
        private Button buttonInsert;
        private TextBox textBoxComment;
        private Label labelComment;
        private Button buttonInsertAtEnd;
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public UserControl_Constant()
        {
            InitializeComponent();
            // label:
            labelControlName.Text = "Constant";
            // size combo box:
            comboBoxSize.Items.AddRange(TypesSizes.GUIenum());
            comboBoxSize.Text = TypesSizes.GUIenum()[0];
            // Endianness combo box:
            comboBoxEndianness.Items.AddRange(TypesEndianness.GUIenum());
            // Endianness defaults to the second list entry and size to the first; both boxes are
            // DropDownList, so the defaults must be texts from their lists.
            comboBoxEndianness.Text = TypesEndianness.GUIenum()[1];
            // constant value:
            textBoxValue.Text = "0";
            // Comment:
            textBoxComment.Text = "";
        }
        // -------------------------------------------------------------------------------------
        public void setup(Action<Dataset, bool, bool> callback_, typesInfo theType_)
        {
            // general:
            callback = callback_;
            theType = theType_;
            // buttons:
            comboBoxSize.Location = new Point(comboBoxSize.Location.X, this.Size.Height - 4 - 2 * (comboBoxEndianness.Height + 2));
            comboBoxEndianness.Location = new Point(comboBoxEndianness.Location.X, this.Size.Height - 4 - (comboBoxEndianness.Height + 2));
            buttonReplace.Location = new Point(this.Size.Width - buttonReplace.Width - 8, this.Size.Height - 4 - (buttonInsertAtEnd.Height + 2));
            buttonInsert.Location = new Point(this.Size.Width - buttonInsert.Width - 8, this.Size.Height - 4 - 3 * (buttonInsertAtEnd.Height + 2));
            buttonInsertAtEnd.Location = new Point(this.Size.Width - buttonInsertAtEnd.Width - 8, this.Size.Height - 4 - 2 * (buttonInsertAtEnd.Height + 2));
        }
        // -------------------------------------------------------------------------------------
        private string isValid()
        {
            // The size is read at validation time, so changing the size box after typing a value
            // re-checks that value against the new size on the next button press.
            return check_Value(textBoxValue.Text, TypesSizes.infoFromGUI(comboBoxSize.Text));
        }
        // -------------------------------------------------------------------------------------
        public void fillWithData(Dataset theDataset)
        {
            comboBoxSize.Text = theDataset.theSize.nameForGUI;
            comboBoxEndianness.Text = theDataset.theEndiannness.nameForGUI;
            // The value is loaded as stored, without validation; only the stored Warning is shown.
            textBoxValue.Text = theDataset.theValue;
            textBoxComment.Text = theDataset.Comment;
            labelDiagnosis.Text = theDataset.Warning;
        }
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        private void buttonReplace_Click(object sender, EventArgs e)
        {
            // The result is written even when empty, so a successful press clears an earlier
            // warning.
            string warning = isValid();
            labelDiagnosis.Text = warning;
            // Replace passes false, false as the two flags, Add passes true, false and Add at End
            // passes true, true.
            if (warning == "") callback(new Dataset(theType, 
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text), 
                                                        textBoxValue.Text, 
                                                        "", // not relevant here
                                                        "", // not relevant here
                                                        textBoxComment.Text), false, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsert_Click(object sender, EventArgs e)
        {
            string warning = isValid();
            labelDiagnosis.Text =  warning;
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text), 
                                                        textBoxValue.Text,
                                                        "", // not relevant here
                                                        "", // not relevant here
                                                        textBoxComment.Text), true, false);
        }
        // -------------------------------------------------------------------------------------
        private void buttonInsertAtEnd_Click(object sender, EventArgs e)
        {
            string warning = isValid();
            labelDiagnosis.Text = warning;
            if (warning == "") callback(new Dataset(theType,
                                                        TypesEndianness.infoFromGUI(comboBoxEndianness.Text),
                                                        TypesSizes.infoFromGUI(comboBoxSize.Text), 
                                                        textBoxValue.Text,
                                                        "", // not relevant here
                                                        "", // not relevant here
                                                        textBoxComment.Text), true, true);
        }
        // -------------------------------------------------------------------------------------
        public static string check_Value(string value, sizesInfo theSizesInfo)
        {
            // The size decides the check: float sizes only need a readable number, while all
            // others must be whole numbers within the size's minimum and maximum.
            if (theSizesInfo.isFloat)
            {
                float valueAsFloat = 0.0f;
                // The parsed float is discarded; only whether parsing succeeded matters.
                if (!UserControl_Index.validSingleString(value, out valueAsFloat)) return "invalid value;";
            }
            else
            {
                long valueAsLong;
                // Int64.TryParse with default styles accepts surrounding spaces and a leading sign
                // but no decimal point or group separators, so "12.0" fails here. A number outside
                // the long range also fails here and reports "invalid value;" rather than "value
                // too large;".
                if (!Int64.TryParse(value, out valueAsLong)) return "invalid value;";
                // Both bounds are inclusive: for a size whose range were -128 to 127, "127" passes
                // and "128" gives "value too large;".
                if (valueAsLong < theSizesInfo.minimum) return "value too small;";
                if (valueAsLong > theSizesInfo.maximum) return "value too large;";
            }
            return "";
        }// check_Value
        // -------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // components is non-null only if container-owned parts were added; child controls are
            // disposed by base.Dispose as members of Controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        // -------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.labelControlName = new Label();
            this.comboBoxSize = new ComboBox();
            this.comboBoxEndianness = new ComboBox();
            this.textBoxValue = new TextBox();
            this.buttonReplace = new Button();
            this.labelDiagnosis = new Label();
            this.labelValue = new Label();
            this.buttonInsert = new Button();
            this.textBoxComment = new TextBox();
            this.labelComment = new Label();
            this.buttonInsertAtEnd = new Button();
            this.SuspendLayout();
            // 
            // labelControlName
            // 
            this.labelControlName.AutoSize = true;
            this.labelControlName.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelControlName.Location = new Point(3, 0);
            this.labelControlName.Name = "labelControlName";
            this.labelControlName.Size = new Size(120, 18);
            this.labelControlName.TabIndex = 0;
            this.labelControlName.Text = "Constant value";
            // 
            // comboBoxSize
            // 
            this.comboBoxSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSize.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxSize.FormattingEnabled = true;
            this.comboBoxSize.Location = new Point(8, 126);
            this.comboBoxSize.Name = "comboBoxSize";
            this.comboBoxSize.Size = new Size(121, 26);
            this.comboBoxSize.TabIndex = 1;
            // 
            // comboBoxEndianness
            // 
            this.comboBoxEndianness.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEndianness.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxEndianness.FormattingEnabled = true;
            this.comboBoxEndianness.Location = new Point(8, 156);
            this.comboBoxEndianness.Name = "comboBoxEndianness";
            this.comboBoxEndianness.Size = new Size(121, 26);
            this.comboBoxEndianness.TabIndex = 2;
            // 
            // textBoxValue
            // 
            this.textBoxValue.Location = new Point(93, 87);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new Size(163, 22);
            this.textBoxValue.TabIndex = 3;
            // 
            // buttonReplace
            // 
            this.buttonReplace.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonReplace.Location = new Point(512, 307);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new Size(102, 26);
            this.buttonReplace.TabIndex = 4;
            this.buttonReplace.Text = "Replace";
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new EventHandler(this.buttonReplace_Click);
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
            this.labelDiagnosis.TabIndex = 5;
            // 
            // labelValue
            // 
            this.labelValue.AutoSize = true;
            this.labelValue.Location = new Point(0, 87);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new Size(44, 17);
            this.labelValue.TabIndex = 6;
            this.labelValue.Text = "Value";
            // 
            // buttonInsert
            // 
            this.buttonInsert.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonInsert.Location = new Point(512, 332);
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.Size = new Size(102, 26);
            this.buttonInsert.TabIndex = 7;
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
            this.textBoxComment.TabIndex = 8;
            // 
            // labelComment
            // 
            this.labelComment.AutoSize = true;
            this.labelComment.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelComment.Location = new Point(3, 55);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new Size(74, 18);
            this.labelComment.TabIndex = 9;
            this.labelComment.Text = "Comment";
            // 
            // buttonInsertAtEnd
            // 
            this.buttonInsertAtEnd.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.buttonInsertAtEnd.Location = new Point(512, 358);
            this.buttonInsertAtEnd.Name = "buttonInsertAtEnd";
            this.buttonInsertAtEnd.Size = new Size(102, 26);
            this.buttonInsertAtEnd.TabIndex = 18;
            this.buttonInsertAtEnd.Text = "Add at End";
            this.buttonInsertAtEnd.UseVisualStyleBackColor = true;
            this.buttonInsertAtEnd.Click += new EventHandler(this.buttonInsertAtEnd_Click);
            // 
            // UserControl_Constant
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.buttonInsertAtEnd);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.labelValue);
            this.Controls.Add(this.labelDiagnosis);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.comboBoxEndianness);
            this.Controls.Add(this.comboBoxSize);
            this.Controls.Add(this.labelControlName);
            this.Name = "UserControl_Constant";
            this.Size = new Size(797, 556);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // -------------------------------------------------------------------------------------
    }
}
