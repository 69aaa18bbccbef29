/*
 * Main window of the telegram mapper. A package zip is unpacked first; its header values go to the
 * Mappinglist and its manager lists feed the analog and logic manager panels, and until then only
 * the open button is enabled. Selecting an entry in the list comes back through OnListEvent, which
 * loads the entry into the panel of its type and selects that tab. A panel's buttons send the
 * edited dataset back through OnPanelDataset, which replaces or inserts it in the list. The
 * finished mapping is saved as a text file or as an HTML table, or packed into an SCP file by way
 * of the package folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace TelegramMapper
{
    /// <summary>
    /// What the Mappinglist reports to the main window through its callback.
    /// </summary>
    enum callbackcommands
    {
        /// <summary>
        /// The chosen entry, read from the dataset argument and shown in the panel of its type.
        /// </summary>
        transportDataset,
        /// <summary>
        /// Text for the comment box, read from the text argument.
        /// </summary>
        transportComment,
        /// <summary>
        /// Text for the protocol box, read from the text argument.
        /// </summary>
        transportProtocol
    }

    /// <summary>
    /// Main window: joins the package, the mapping list and the four entry panels. Only Open
    /// package works until a package is open, since entries and mapping files need its lists.
    /// </summary>
    public class Form1 : Form
    {
        // -------------------------------------------------------------------------------------
        private Mappinglist mappinglist;
        // -------------------------------------------------------------------------------------
        private System.ComponentModel.IContainer components = null;
        private Button buttonOpenPackage;
        private Button buttonOpenMapping;
        private Button buttonSaveMapping;
        private Button buttonSaveHTML;
        private Button buttonMakeSCP;
        private Label labelPackage;
        /// <summary>
        /// Only marks where and how large the mapping list appears; the list itself is created in
        /// the constructor.
        /// </summary>
        private Panel panelPlaceholder;
        private TabControl tabControlPanels;
        private TabPage tabPageConstant;
        private TabPage tabPageAM;
        private TabPage tabPageLM;
        private TabPage tabPageIndex;
        private UserControl_Constant userControl_Constant;
        private UserControl_Analogmanager userControl_Analogmanager;
        private UserControl_Logicmanager userControl_Logicmanager;
        private UserControl_Index userControl_Index;
        private Label labelComment;
        private TextBox textBoxComment;
        private Label labelProtocol;
        private TextBox textBoxProtocol;
        private Button buttonNew;
        private Button buttonDelete;
        private Button buttonUp;
        private Button buttonDown;
        /// <summary>
        /// Text of the next separator line that buttonSeparator adds.
        /// </summary>
        private TextBox textBoxSeparator;
        private Button buttonSeparator;
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        public Form1()
        {
            // Must come first, because the placeholder and the four panels used below are created
            // here.
            InitializeComponent();
            // The list takes the placeholder's place but does not add itself.
            mappinglist = new Mappinglist(panelPlaceholder, OnListEvent);
            // The placeholder's parent is the form, so the list becomes a top-level control and is
            // covered by the enable loops in this class.
            panelPlaceholder.Parent.Controls.Add(mappinglist);
            // The panels have their final size here, which setup needs.
            userControl_Constant.setup(OnPanelDataset, TypesEnum.infoFromGUI(TypesEnum.CONSTANT));
            userControl_Analogmanager.setup(OnPanelDataset, TypesEnum.infoFromGUI(TypesEnum.ANALOGMAN));
            userControl_Logicmanager.setup(OnPanelDataset, TypesEnum.infoFromGUI(TypesEnum.LOGICSMAN));
            userControl_Index.setup(OnPanelDataset, TypesEnum.infoFromGUI(TypesEnum.INDEX));
            // Only top-level controls are switched; the panels inside the tab pages follow their
            // disabled tab control, since a disabled parent disables its children.
            foreach (Control control in Controls) control.Enabled = (control == buttonOpenPackage);
        }
        // -------------------------------------------------------------------------------------
        /// <summary>The panels' buttons: Replace the selected entry, Add before it, or Add at End.</summary>
        private void OnPanelDataset(Dataset theDataset, bool insert, bool atEnd)
        {
            // atEnd is only passed on when inserting; Replace does not use it.
            if (insert) mappinglist.InsertDataset(theDataset, atEnd);
            else mappinglist.ReplaceDataset(theDataset);
        }
        // -------------------------------------------------------------------------------------
        private void OnListEvent(callbackcommands command, Dataset theDataset, string text)
        {
            switch (command)
            {
                case callbackcommands.transportDataset:
                    // A separator has no panel (its endianness is null).
                    switch (theDataset.theType.nameForGUI)
                    {
                        case TypesEnum.CONSTANT:
                            userControl_Constant.fillWithData(theDataset);
                            tabControlPanels.SelectedTab = tabPageConstant;
                            break;
                        case TypesEnum.ANALOGMAN:
                            userControl_Analogmanager.fillWithData(theDataset);
                            tabControlPanels.SelectedTab = tabPageAM;
                            break;
                        case TypesEnum.LOGICSMAN:
                            userControl_Logicmanager.fillWithData(theDataset);
                            tabControlPanels.SelectedTab = tabPageLM;
                            break;
                        case TypesEnum.INDEX:
                            userControl_Index.fillWithData(theDataset);
                            tabControlPanels.SelectedTab = tabPageIndex;
                            break;
                    }
                    break;
                case callbackcommands.transportComment:
                    // For the comment and protocol commands only the text argument is read.
                    textBoxComment.Text = text;
                    break;
                case callbackcommands.transportProtocol:
                    textBoxProtocol.Text = text;
                    break;
            }
        }
        // -------------------------------------------------------------------------------------
        /// <summary>
        /// Unpacks the package into a work folder in the temp folder (replacing the one before),
        /// reads its database and manager lists and fills the list's header values. Gives "" or
        /// the error; extract has then removed the work folder, so the window goes back to its
        /// no-package state.
        /// </summary>
        internal string openPackage(string zipFilename)
        {
            // An empty string means success; any other value is the error text.
            string error = PackageHandler.extract(zipFilename, Path.Combine(Path.GetTempPath(), "TelegramMapper"), true);
            if (error != "")
            {
                labelPackage.Text = "no package open";
                // A package that was open before is dropped here too, so the window returns to the
                // state of a fresh start.
                foreach (Control control in Controls) control.Enabled = (control == buttonOpenPackage);
                return error;
            }
            // These run only after a successful extract, so they see the new package; the panels'
            // enum lists are refreshed after them.
            ParseManagers.init();
            ManagerValuesEnum.init();
            userControl_Analogmanager.setDynamicEnums();
            userControl_Logicmanager.setDynamicEnums();
            // The list keeps its own copy of the four header values, set anew on each open.
            mappinglist.application = PackageHandler.getApplication();
            mappinglist.handoff = PackageHandler.getHandoff();
            mappinglist.packageversion = PackageHandler.getPackageversion();
            mappinglist.packagerelease = PackageHandler.getRelease();
            labelPackage.Text = "PACKAGE " + PackageHandler.getPackageversion() + "   APPLICATION " + PackageHandler.getApplication()
                                + "   HANDOFF " + PackageHandler.getHandoff() + "   RELEASE " + PackageHandler.getRelease();
            // Every top-level control becomes usable, and with them the panels inside the tab
            // control and the list.
            foreach (Control control in Controls) control.Enabled = true;
            return "";
        }
        // -------------------------------------------------------------------------------------
        internal void openMapping(string filename)
        {
            // Reachable only with a package open, because the button is disabled before that.
            mappinglist.loadCommandlist(filename);
        }
        // -------------------------------------------------------------------------------------
        internal void saveMapping(string filename)
        {
            // The comment and protocol are kept in the text boxes. Copying them here is what puts
            // the current text into the written file, also when makeSCP calls this method.
            mappinglist.comment = textBoxComment.Text;
            mappinglist.protocol = textBoxProtocol.Text;
            mappinglist.writeCommandlist(filename);
        }
        // -------------------------------------------------------------------------------------
        internal void saveHTML(string filename)
        {
            // The page is collected as lines and written in one step; File.WriteAllLines replaces
            // an existing file.
            List<string> document = new List<string>();
            HTMLmake.mainHeader(document, "Telegram " + PackageHandler.getApplication());
            HTMLmake.header(document, 1, "Telegram mapping " + PackageHandler.getApplication());
            HTMLmake.header(document, 3, "Package " + PackageHandler.getPackageversion() + ", handoff " + PackageHandler.getHandoff() + ", release " + PackageHandler.getRelease());
            HTMLmake.header(document, 3, "Comment: " + textBoxComment.Text + ", protocol: " + textBoxProtocol.Text);
            // Summary line, e.g. "12 word addresses, no warnings", built from the list's count and
            // warning flag.
            HTMLmake.header(document, 3, mappinglist.noOfWordAddresses().ToString() + " word addresses" + (mappinglist.hasWarning() ? ", with warnings" : ", no warnings"));
            // Header cells of the table; the list writes the body rows between startTable and
            // endTable.
            HTMLmake.startTable(document, new List<string> { "Address", "Endianness", "Size", "Type", "Value", "Comment" });
            mappinglist.HTMLTablebody(document);
            HTMLmake.endTable(document);
            HTMLmake.mainFooter(document);
            File.WriteAllLines(filename, document);
        }
        // -------------------------------------------------------------------------------------
        /// <summary>
        /// Saves the mapping into the package folder under the SCP file's name with ".txt" (the
        /// name it gets on the device) and has the HMIListGenerator program pack it into the SCP file.
        /// </summary>
        internal void makeSCP(string SCPfilename)
        {
            // For example "C:\out\Plant.scp" gives "Plant.txt".
            string mappingfilename = Path.GetFileNameWithoutExtension(SCPfilename) + ".txt";
            saveMapping(Path.Combine(PackageHandler.path_base(), mappingfilename));
            // Only the bare file name is passed; the line before has saved that file in the
            // package folder.
            SCPmaker.make(mappingfilename, PackageHandler.getApplication(), SCPfilename, false);
        }
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        // -------------------------------------------------------------------------------------
        private void buttonOpenPackage_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "package (*.zip)|*.zip" };
            if (dialog.ShowDialog() != DialogResult.OK) return;
            string error = openPackage(dialog.FileName);
            // A cancelled dialog does nothing. An error is shown in a message box, and by then the
            // window is already back in its no-package state.
            if (error != "") MessageBox.Show(error, "Open package");
        }
        // -------------------------------------------------------------------------------------
        private void buttonOpenMapping_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "mapping (*.txt)|*.txt|all files (*.*)|*.*" };
            // Here and in the other dialog handlers below, a cancelled dialog leaves everything
            // unchanged.
            if (dialog.ShowDialog() == DialogResult.OK) openMapping(dialog.FileName);
        }
        // -------------------------------------------------------------------------------------
        private void buttonSaveMapping_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "mapping (*.txt)|*.txt|all files (*.*)|*.*" };
            if (dialog.ShowDialog() == DialogResult.OK) saveMapping(dialog.FileName);
        }
        // -------------------------------------------------------------------------------------
        private void buttonSaveHTML_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "HTML (*.html)|*.html" };
            if (dialog.ShowDialog() == DialogResult.OK) saveHTML(dialog.FileName);
        }
        // -------------------------------------------------------------------------------------
        private void buttonMakeSCP_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "SCP (*.scp)|*.scp" };
            if (dialog.ShowDialog() == DialogResult.OK) makeSCP(dialog.FileName);
        }
        // -------------------------------------------------------------------------------------
        private void buttonNew_Click(object sender, EventArgs e)
        {
            mappinglist.InsertEmptyDataset();
        }
        // -------------------------------------------------------------------------------------
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            mappinglist.DeleteSelectedDataset();
        }
        // -------------------------------------------------------------------------------------
        private void buttonUp_Click(object sender, EventArgs e)
        {
            // true moves the selected entry up; the handler below passes false to move it down.
            mappinglist.moveDataset(true);
        }
        // -------------------------------------------------------------------------------------
        private void buttonDown_Click(object sender, EventArgs e)
        {
            mappinglist.moveDataset(false);
        }
        // -------------------------------------------------------------------------------------
        /// <summary>A separator has no panel; it is made here as Dataset.ParseLine makes it.</summary>
        private void buttonSeparator_Click(object sender, EventArgs e)
        {
            // The separator gets null endianness, an empty size and three empty strings, with the
            // box text as the last argument; false inserts it before the selected entry rather
            // than at the end.
            mappinglist.InsertDataset(new Dataset(TypesEnum.infoFromGUI(TypesEnum.SEPARATOR), null, TypesSizes.Emptysize, "", "", "", textBoxSeparator.Text), false);
        }
        // -------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // components stays null, since InitializeComponent never assigns it, so in practice
            // only the base class disposes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        // -------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.buttonOpenPackage = new Button();
            this.buttonOpenMapping = new Button();
            this.buttonSaveMapping = new Button();
            this.buttonSaveHTML = new Button();
            this.buttonMakeSCP = new Button();
            this.labelPackage = new Label();
            this.panelPlaceholder = new Panel();
            this.tabControlPanels = new TabControl();
            this.tabPageConstant = new TabPage();
            this.tabPageAM = new TabPage();
            this.tabPageLM = new TabPage();
            this.tabPageIndex = new TabPage();
            this.userControl_Constant = new UserControl_Constant();
            this.userControl_Analogmanager = new UserControl_Analogmanager();
            this.userControl_Logicmanager = new UserControl_Logicmanager();
            this.userControl_Index = new UserControl_Index();
            this.labelComment = new Label();
            this.textBoxComment = new TextBox();
            this.labelProtocol = new Label();
            this.textBoxProtocol = new TextBox();
            this.buttonNew = new Button();
            this.buttonDelete = new Button();
            this.buttonUp = new Button();
            this.buttonDown = new Button();
            this.textBoxSeparator = new TextBox();
            this.buttonSeparator = new Button();
            this.tabControlPanels.SuspendLayout();
            this.tabPageConstant.SuspendLayout();
            this.tabPageAM.SuspendLayout();
            this.tabPageLM.SuspendLayout();
            this.tabPageIndex.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOpenPackage
            // 
            this.buttonOpenPackage.Location = new Point(12, 12);
            this.buttonOpenPackage.Name = "buttonOpenPackage";
            this.buttonOpenPackage.Size = new Size(140, 30);
            this.buttonOpenPackage.TabIndex = 0;
            this.buttonOpenPackage.Text = "Open package";
            this.buttonOpenPackage.UseVisualStyleBackColor = true;
            this.buttonOpenPackage.Click += new EventHandler(this.buttonOpenPackage_Click);
            // 
            // buttonOpenMapping
            // 
            this.buttonOpenMapping.Location = new Point(158, 12);
            this.buttonOpenMapping.Name = "buttonOpenMapping";
            this.buttonOpenMapping.Size = new Size(140, 30);
            this.buttonOpenMapping.TabIndex = 1;
            this.buttonOpenMapping.Text = "Open mapping";
            this.buttonOpenMapping.UseVisualStyleBackColor = true;
            this.buttonOpenMapping.Click += new EventHandler(this.buttonOpenMapping_Click);
            // 
            // buttonSaveMapping
            // 
            this.buttonSaveMapping.Location = new Point(304, 12);
            this.buttonSaveMapping.Name = "buttonSaveMapping";
            this.buttonSaveMapping.Size = new Size(140, 30);
            this.buttonSaveMapping.TabIndex = 2;
            this.buttonSaveMapping.Text = "Save mapping";
            this.buttonSaveMapping.UseVisualStyleBackColor = true;
            this.buttonSaveMapping.Click += new EventHandler(this.buttonSaveMapping_Click);
            // 
            // buttonSaveHTML
            // 
            this.buttonSaveHTML.Location = new Point(450, 12);
            this.buttonSaveHTML.Name = "buttonSaveHTML";
            this.buttonSaveHTML.Size = new Size(140, 30);
            this.buttonSaveHTML.TabIndex = 3;
            this.buttonSaveHTML.Text = "Save HTML";
            this.buttonSaveHTML.UseVisualStyleBackColor = true;
            this.buttonSaveHTML.Click += new EventHandler(this.buttonSaveHTML_Click);
            // 
            // buttonMakeSCP
            // 
            this.buttonMakeSCP.Location = new Point(596, 12);
            this.buttonMakeSCP.Name = "buttonMakeSCP";
            this.buttonMakeSCP.Size = new Size(140, 30);
            this.buttonMakeSCP.TabIndex = 4;
            this.buttonMakeSCP.Text = "Make SCP";
            this.buttonMakeSCP.UseVisualStyleBackColor = true;
            this.buttonMakeSCP.Click += new EventHandler(this.buttonMakeSCP_Click);
            // 
            // labelPackage
            // 
            this.labelPackage.AutoSize = true;
            this.labelPackage.Location = new Point(750, 19);
            this.labelPackage.Name = "labelPackage";
            this.labelPackage.Size = new Size(120, 17);
            this.labelPackage.TabIndex = 5;
            this.labelPackage.Text = "no package open";
            // 
            // panelPlaceholder
            // 
            this.panelPlaceholder.Location = new Point(12, 50);
            this.panelPlaceholder.Name = "panelPlaceholder";
            this.panelPlaceholder.Size = new Size(1176, 330);
            this.panelPlaceholder.TabIndex = 6;
            // 
            // tabControlPanels
            // 
            this.tabControlPanels.Controls.Add(this.tabPageConstant);
            this.tabControlPanels.Controls.Add(this.tabPageAM);
            this.tabControlPanels.Controls.Add(this.tabPageLM);
            this.tabControlPanels.Controls.Add(this.tabPageIndex);
            this.tabControlPanels.Location = new Point(12, 390);
            this.tabControlPanels.Name = "tabControlPanels";
            this.tabControlPanels.SelectedIndex = 0;
            this.tabControlPanels.Size = new Size(800, 400);
            this.tabControlPanels.TabIndex = 7;
            // 
            // tabPageConstant
            // 
            this.tabPageConstant.Controls.Add(this.userControl_Constant);
            this.tabPageConstant.Name = "tabPageConstant";
            this.tabPageConstant.Text = TypesEnum.CONSTANT;
            // 
            // tabPageAM
            // 
            this.tabPageAM.Controls.Add(this.userControl_Analogmanager);
            this.tabPageAM.Name = "tabPageAM";
            this.tabPageAM.Text = TypesEnum.ANALOGMAN;
            // 
            // tabPageLM
            // 
            this.tabPageLM.Controls.Add(this.userControl_Logicmanager);
            this.tabPageLM.Name = "tabPageLM";
            this.tabPageLM.Text = TypesEnum.LOGICSMAN;
            // 
            // tabPageIndex
            // 
            this.tabPageIndex.Controls.Add(this.userControl_Index);
            this.tabPageIndex.Name = "tabPageIndex";
            this.tabPageIndex.Text = TypesEnum.INDEX;
            // 
            // userControl_Constant
            // 
            this.userControl_Constant.Location = new Point(0, 0);
            this.userControl_Constant.Name = "userControl_Constant";
            this.userControl_Constant.Size = new Size(790, 366);
            // 
            // userControl_Analogmanager
            // 
            this.userControl_Analogmanager.Location = new Point(0, 0);
            this.userControl_Analogmanager.Name = "userControl_Analogmanager";
            this.userControl_Analogmanager.Size = new Size(790, 366);
            // 
            // userControl_Logicmanager
            // 
            this.userControl_Logicmanager.Location = new Point(0, 0);
            this.userControl_Logicmanager.Name = "userControl_Logicmanager";
            this.userControl_Logicmanager.Size = new Size(790, 366);
            // 
            // userControl_Index
            // 
            this.userControl_Index.Location = new Point(0, 0);
            this.userControl_Index.Name = "userControl_Index";
            this.userControl_Index.Size = new Size(790, 366);
            // 
            // labelComment
            // 
            this.labelComment.AutoSize = true;
            this.labelComment.Location = new Point(830, 392);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new Size(67, 17);
            this.labelComment.TabIndex = 8;
            this.labelComment.Text = "Comment";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new Point(830, 412);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new Size(358, 22);
            this.textBoxComment.TabIndex = 9;
            // 
            // labelProtocol
            // 
            this.labelProtocol.AutoSize = true;
            this.labelProtocol.Location = new Point(830, 446);
            this.labelProtocol.Name = "labelProtocol";
            this.labelProtocol.Size = new Size(60, 17);
            this.labelProtocol.TabIndex = 10;
            this.labelProtocol.Text = "Protocol";
            // 
            // textBoxProtocol
            // 
            this.textBoxProtocol.Location = new Point(830, 466);
            this.textBoxProtocol.Name = "textBoxProtocol";
            this.textBoxProtocol.Size = new Size(358, 22);
            this.textBoxProtocol.TabIndex = 11;
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new Point(830, 510);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new Size(170, 30);
            this.buttonNew.TabIndex = 12;
            this.buttonNew.Text = "New entry";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new EventHandler(this.buttonNew_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new Point(1018, 510);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(170, 30);
            this.buttonDelete.TabIndex = 13;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Location = new Point(830, 546);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new Size(170, 30);
            this.buttonUp.TabIndex = 14;
            this.buttonUp.Text = "Move up";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new EventHandler(this.buttonUp_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Location = new Point(1018, 546);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new Size(170, 30);
            this.buttonDown.TabIndex = 15;
            this.buttonDown.Text = "Move down";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new EventHandler(this.buttonDown_Click);
            // 
            // textBoxSeparator
            // 
            this.textBoxSeparator.Location = new Point(830, 596);
            this.textBoxSeparator.Name = "textBoxSeparator";
            this.textBoxSeparator.Size = new Size(170, 22);
            this.textBoxSeparator.TabIndex = 16;
            // 
            // buttonSeparator
            // 
            this.buttonSeparator.Location = new Point(1018, 592);
            this.buttonSeparator.Name = "buttonSeparator";
            this.buttonSeparator.Size = new Size(170, 30);
            this.buttonSeparator.TabIndex = 17;
            this.buttonSeparator.Text = "Add separator line";
            this.buttonSeparator.UseVisualStyleBackColor = true;
            this.buttonSeparator.Click += new EventHandler(this.buttonSeparator_Click);
            // 
            // Form1
            // 
            this.ClientSize = new Size(1200, 802);
            this.Controls.Add(this.buttonSeparator);
            this.Controls.Add(this.textBoxSeparator);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.textBoxProtocol);
            this.Controls.Add(this.labelProtocol);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.tabControlPanels);
            this.Controls.Add(this.panelPlaceholder);
            this.Controls.Add(this.labelPackage);
            this.Controls.Add(this.buttonMakeSCP);
            this.Controls.Add(this.buttonSaveHTML);
            this.Controls.Add(this.buttonSaveMapping);
            this.Controls.Add(this.buttonOpenMapping);
            this.Controls.Add(this.buttonOpenPackage);
            this.Name = "Form1";
            this.Text = "TelegramMapper";
            this.tabControlPanels.ResumeLayout(false);
            this.tabPageConstant.ResumeLayout(false);
            this.tabPageAM.ResumeLayout(false);
            this.tabPageLM.ResumeLayout(false);
            this.tabPageIndex.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        // -------------------------------------------------------------------------------------
    }
}
