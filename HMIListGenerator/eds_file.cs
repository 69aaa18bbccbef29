/*
 * Builds an EDS text file out of macro lines. Each section object reads its keys from one line
 * when it is created and later writes a bracketed header with key=value lines. eds_file owns a
 * FileInfo, DeviceInfo, Comments and DummyUsage section, set through its Set methods, plus three
 * object lists that callers fill directly; write emits the sections in that order and then, for
 * the mandatory, optional and manufacturer groups, a numbered index list followed by each object's
 * own output. FileInfo, DeviceInfo and Comments text has double quotes stripped and placeholders
 * replaced through the ReplaceList that eds_file hands to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;

namespace HMIListGenerator
{
    /// <summary>
    /// The three object lists; each name is written into the section header.
    /// </summary>
    enum eds_objects_type { Mandatory, Optional, Manufacturer }

    /// <summary>
    /// Holds the file identity and revision fields of the [FileInfo] section. Every value is text;
    /// a key absent from the line ends up as an empty string and is then left out of the output.
    /// </summary>
    class eds_file_info : EdsBasic
    {
        public string EDSVersion { get; set; }
        public string FileName { get; set; }
        public string FileVersion { get; set; }
        public string FileRevision { get; set; }
        public string Description { get; set; }
        public string CreationTime { get; set; }
        public string CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public string ModificationTime { get; set; }
        public string ModificationDate { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Each key goes through the same three steps: extractString with "" as fallback, removal
        /// of every double quote, then ReplacePlaceHolder with the shared list. Because quotes are
        /// stripped first, any quotes the placeholder step brings in are kept.
        /// </summary>
        public eds_file_info(string macroline, ArrayList ReplaceList)
        {
            CreatedBy = Helpers.extractString(macroline, "CreatedBy", "");
            CreatedBy = CreatedBy.Replace("\"", "");
            CreatedBy = ReplacePlaceHolder(CreatedBy, ReplaceList);

            CreationDate = Helpers.extractString(macroline, "CreationDate", "");
            CreationDate = CreationDate.Replace("\"", "");
            CreationDate = ReplacePlaceHolder(CreationDate, ReplaceList);

            CreationTime= Helpers.extractString(macroline, "CreationTime", "");
            CreationTime = CreationTime.Replace("\"", "");
            CreationTime = ReplacePlaceHolder(CreationTime, ReplaceList);

            Description = Helpers.extractString(macroline, "Description", "");
            Description = Description.Replace("\"", "");
            Description = ReplacePlaceHolder(Description, ReplaceList);

            EDSVersion = Helpers.extractString(macroline, "EDSVersion", "");
            EDSVersion = EDSVersion.Replace("\"", "");
            EDSVersion = ReplacePlaceHolder(EDSVersion, ReplaceList);

            FileName = Helpers.extractString(macroline, "FileName", "");
            FileName = FileName.Replace("\"", "");
            FileName = ReplacePlaceHolder(FileName, ReplaceList);

            FileRevision = Helpers.extractString(macroline, "FileRevision", "");
            FileRevision = FileRevision.Replace("\"", "");
            FileRevision = ReplacePlaceHolder(FileRevision, ReplaceList);

            FileVersion = Helpers.extractString(macroline, "FileVersion", "");
            FileVersion = FileVersion.Replace("\"", "");
            FileVersion = ReplacePlaceHolder(FileVersion, ReplaceList);

            ModificationDate = Helpers.extractString(macroline, "ModificationDate", "");
            ModificationDate = ModificationDate.Replace("\"", "");
            ModificationDate = ReplacePlaceHolder(ModificationDate, ReplaceList);

            ModificationTime = Helpers.extractString(macroline, "ModificationTime", "");
            ModificationTime = ModificationTime.Replace("\"", "");
            ModificationTime = ReplacePlaceHolder(ModificationTime, ReplaceList);

            ModifiedBy = Helpers.extractString(macroline, "ModifiedBy", "");
            ModifiedBy = ModifiedBy.Replace("\"", "");
            ModifiedBy = ReplacePlaceHolder(ModifiedBy, ReplaceList);
        }

        /// <summary>
        /// Keys are written in a fixed order that differs from the constructor's. An empty value
        /// skips its line, so an absent key never appears as Key=, but the header is written even
        /// when every value is empty. The trailing blank line is followed by a second one from
        /// eds_file.write.
        /// </summary>
        public void write(TextWriter eds_file_writer)
        {
            eds_file_writer.WriteLine("[FileInfo]");

            if (!String.IsNullOrEmpty(EDSVersion))
            {
                eds_file_writer.WriteLine("EDSVersion={0}", EDSVersion);
            }

            if (!String.IsNullOrEmpty(FileName))
            {
                eds_file_writer.WriteLine("FileName={0}", FileName);
            }

            if (!String.IsNullOrEmpty(FileVersion))
            {
                eds_file_writer.WriteLine("FileVersion={0}", FileVersion);
            }

            if (!String.IsNullOrEmpty(FileRevision))
            {
                eds_file_writer.WriteLine("FileRevision={0}", FileRevision);
            }

            if (!String.IsNullOrEmpty(Description))
            {
                eds_file_writer.WriteLine("Description={0}", Description);
            }

            if (!String.IsNullOrEmpty(CreationTime))
            {
                eds_file_writer.WriteLine("CreationTime={0}", CreationTime);
            }

            if (!String.IsNullOrEmpty(CreationDate))
            {
                eds_file_writer.WriteLine("CreationDate={0}", CreationDate);
            }

            if (!String.IsNullOrEmpty(CreatedBy))
            {
                eds_file_writer.WriteLine("CreatedBy={0}", CreatedBy);
            }

            if (!String.IsNullOrEmpty(ModificationTime))
            {
                eds_file_writer.WriteLine("ModificationTime={0}", ModificationTime);
            }

            if (!String.IsNullOrEmpty(ModificationDate))
            {
                eds_file_writer.WriteLine("ModificationDate={0}", ModificationDate);
            }

            if (!String.IsNullOrEmpty(ModifiedBy))
            {
                eds_file_writer.WriteLine("ModifiedBy={0}", ModifiedBy);
            }

            eds_file_writer.WriteLine();
        }
    }

    /// <summary>
    /// Holds the vendor, product, baud rate, boot-up, PDO count and LSS fields of the [DeviceInfo]
    /// section.
    /// </summary>
    class eds_device_info : EdsBasic
    {
        public string VendorName { get; set; }
        public string VendorNumber { get; set; }
        public string ProductName { get; set; }
        public string ProductNumber { get; set; }
        public string RevisionNumber { get; set; }
        public string OrderCode { get; set; }
        public string BaudRate_10 { get; set; }
        public string BaudRate_20 { get; set; }
        public string BaudRate_50 { get; set; }
        public string BaudRate_125 { get; set; }
        public string BaudRate_250 { get; set; }
        public string BaudRate_500 { get; set; }
        public string BaudRate_800 { get; set; }
        public string BaudRate_1000 { get; set; }
        public string SimpleBootUpMaster { get; set; }
        public string SimpleBootUpSlave { get; set; }
        public string Granularity { get; set; }
        public string DynamicChannelsSupported { get; set; }
        public string GroupMessaging { get; set; }
        public string NrOfRXPDO { get; set; }
        public string NrOfTXPDO { get; set; }
        public string LSS_Supported { get; set; }

        /// <summary>
        /// Text fields get quote stripping and placeholder replacement; the baud rates and flag
        /// fields after them are taken from extract unchanged.
        /// </summary>
        public eds_device_info(string macroline, ArrayList ReplaceList)
        {
            VendorName = Helpers.extractString(macroline, "VendorName", "");
            VendorName = VendorName.Replace("\"", "");
            VendorName = ReplacePlaceHolder(VendorName, ReplaceList);

            VendorNumber = Helpers.extractString(macroline, "VendorNumber", "");
            VendorNumber = VendorNumber.Replace("\"", "");
            VendorNumber = ReplacePlaceHolder(VendorNumber, ReplaceList);

            ProductName = Helpers.extractString(macroline, "ProductName", "");
            ProductName = ProductName.Replace("\"", "");
            ProductName = ReplacePlaceHolder(ProductName, ReplaceList);

            ProductNumber = Helpers.extractString(macroline, "ProductNumber", "");
            ProductNumber = ProductNumber.Replace("\"", "");
            ProductNumber = ReplacePlaceHolder(ProductNumber, ReplaceList);

            RevisionNumber = Helpers.extractString(macroline, "RevisionNumber", "");
            RevisionNumber = RevisionNumber.Replace("\"", "");
            RevisionNumber = ReplacePlaceHolder(RevisionNumber, ReplaceList);

            OrderCode = Helpers.extractString(macroline, "OrderCode", "");
            OrderCode = OrderCode.Replace("\"", "");
            OrderCode = ReplacePlaceHolder(OrderCode, ReplaceList);

            Granularity = Helpers.extractString(macroline, "Granularity", "");
            Granularity = Granularity.Replace("\"", "");
            Granularity = ReplacePlaceHolder(Granularity, ReplaceList);

            // Collecting numbers does not require string replacement
            BaudRate_10 = Helpers.extract(macroline, "BaudRate_10");

            // Quotes are not stripped from these values, so a quoted number is written with its
            // quotes, and a null or empty result is simply skipped by write.
            BaudRate_20 = Helpers.extract(macroline, "BaudRate_20");

            BaudRate_50 = Helpers.extract(macroline, "BaudRate_50");

            BaudRate_125 = Helpers.extract(macroline, "BaudRate_125");

            BaudRate_250 = Helpers.extract(macroline, "BaudRate_250");

            BaudRate_500 = Helpers.extract(macroline, "BaudRate_500");

            BaudRate_800 = Helpers.extract(macroline, "BaudRate_800");

            BaudRate_1000 = Helpers.extract(macroline, "BaudRate_1000");

            SimpleBootUpMaster = Helpers.extract(macroline, "SimpleBootUpMaster");

            SimpleBootUpSlave = Helpers.extract(macroline, "SimpleBootUpSlave");

            DynamicChannelsSupported = Helpers.extract(macroline, "DynamicChannelsSupported");

            GroupMessaging = Helpers.extract(macroline, "GroupMessaging");

            NrOfRXPDO = Helpers.extract(macroline, "NrOfRXPDO");

            NrOfTXPDO = Helpers.extract(macroline, "NrOfTXPDO");

            LSS_Supported = Helpers.extract(macroline, "LSS_Supported");
        }

        /// <summary>
        /// The output order is identity fields, the eight baud rates from 10 up to 1000, the two
        /// boot-up flags, Granularity, then channels, messaging, the two PDO counts and LSS;
        /// missing or empty values are skipped.
        /// </summary>
        public void write(TextWriter eds_file_writer)
        {
            eds_file_writer.WriteLine("[DeviceInfo]");

            if (!String.IsNullOrEmpty(VendorName))
            {
                eds_file_writer.WriteLine("VendorName={0}", VendorName);
            }

            if (!String.IsNullOrEmpty(VendorNumber))
            {
                eds_file_writer.WriteLine("VendorNumber={0}", VendorNumber);
            }

            if (!String.IsNullOrEmpty(ProductName))
            {
                eds_file_writer.WriteLine("ProductName={0}", ProductName);
            }

            if (!String.IsNullOrEmpty(ProductNumber))
            {
                eds_file_writer.WriteLine("ProductNumber={0}", ProductNumber);
            }

            if (!String.IsNullOrEmpty(RevisionNumber))
            {
                eds_file_writer.WriteLine("RevisionNumber={0}", RevisionNumber);
            }

            if (!String.IsNullOrEmpty(OrderCode))
            {
                eds_file_writer.WriteLine("OrderCode={0}", OrderCode);
            }

            if (!String.IsNullOrEmpty(BaudRate_10))
            {
                eds_file_writer.WriteLine("BaudRate_10={0}", BaudRate_10);
            }

            if (!String.IsNullOrEmpty(BaudRate_20))
            {
                eds_file_writer.WriteLine("BaudRate_20={0}", BaudRate_20);
            }

            if (!String.IsNullOrEmpty(BaudRate_50))
            {
                eds_file_writer.WriteLine("BaudRate_50={0}", BaudRate_50);
            }

            if (!String.IsNullOrEmpty(BaudRate_125))
            {
                eds_file_writer.WriteLine("BaudRate_125={0}", BaudRate_125);
            }

            if (!String.IsNullOrEmpty(BaudRate_250))
            {
                eds_file_writer.WriteLine("BaudRate_250={0}", BaudRate_250);
            }

            if (!String.IsNullOrEmpty(BaudRate_500))
            {
                eds_file_writer.WriteLine("BaudRate_500={0}", BaudRate_500);
            }

            if (!String.IsNullOrEmpty(BaudRate_800))
            {
                eds_file_writer.WriteLine("BaudRate_800={0}", BaudRate_800);
            }

            if (!String.IsNullOrEmpty(BaudRate_1000))
            {
                eds_file_writer.WriteLine("BaudRate_1000={0}", BaudRate_1000);
            }

            if (!String.IsNullOrEmpty(SimpleBootUpMaster))
            {
                eds_file_writer.WriteLine("SimpleBootUpMaster={0}", SimpleBootUpMaster);
            }

            if (!String.IsNullOrEmpty(SimpleBootUpSlave))
            {
                eds_file_writer.WriteLine("SimpleBootUpSlave={0}", SimpleBootUpSlave);
            }

            if (!String.IsNullOrEmpty(Granularity))
            {
                eds_file_writer.WriteLine("Granularity={0}", Granularity);
            }

            if (!String.IsNullOrEmpty(DynamicChannelsSupported))
            {
                eds_file_writer.WriteLine("DynamicChannelsSupported={0}", DynamicChannelsSupported);
            }

            if (!String.IsNullOrEmpty(GroupMessaging))
            {
                eds_file_writer.WriteLine("GroupMessaging={0}", GroupMessaging);
            }

            if (!String.IsNullOrEmpty(NrOfRXPDO))
            {
                eds_file_writer.WriteLine("NrOfRXPDO={0}", NrOfRXPDO);
            }

            if (!String.IsNullOrEmpty(NrOfTXPDO))
            {
                eds_file_writer.WriteLine("NrOfTXPDO={0}", NrOfTXPDO);
            }

            if (!String.IsNullOrEmpty(LSS_Supported))
            {
                eds_file_writer.WriteLine("LSS_Supported={0}", LSS_Supported);
            }

            eds_file_writer.WriteLine();
        }
    }

    /// <summary>
    /// Holds free-text lines for the [Comments] section, read from keys COMMENT_0 up to
    /// COMMENT_(COUNT-1).
    /// </summary>
    class eds_comments : EdsBasic
    {
        List<String> comments;

        /// <summary>
        /// Count read from the COUNT key. It only drives the read loop; write uses the list's
        /// Count.
        /// </summary>
        int no_of_comments;

        public eds_comments(string macroline, ArrayList ReplaceList)
        {
            comments = new List<string>();

            string s = Helpers.extract(macroline, "COUNT");
            // With a count of 0 no comment keys are read and the section holds only Lines=0.
            no_of_comments = Helpers.GetINT(s, 0);

            for (int x = 0; x < no_of_comments; x++)
            {
                s = "COMMENT_" + x.ToString();
                // A missing COMMENT_n key still adds an entry, an empty string, so the numbering
                // of later lines does not shift.
                string comment = Helpers.extractString(macroline, s, "");
                comment = comment.Replace("\"", "");
                comment = ReplacePlaceHolder(comment, ReplaceList);
                comments.Add(comment);
            }
        }

        /// <summary>
        /// Unlike the other sections, no trailing blank line is written here; eds_file.write
        /// supplies the only one.
        /// </summary>
        public void write(TextWriter eds_file_writer)
        {
            eds_file_writer.WriteLine("[Comments]");

            eds_file_writer.WriteLine("Lines=" + comments.Count);

            for (int i = 0; i < comments.Count; i++)
            {

                // Output numbering starts at 1, so COMMENT_0 is written as Line1 and COMMENT_2 as
                // Line3.
                eds_file_writer.WriteLine("Line" + (i + 1).ToString() + "=" + comments[i]);

            }

        }
    }

    /// <summary>
    /// The [DummyUsage] section with keys Dummy0001 to Dummy0007. It does not derive from EdsBasic
    /// and takes no ReplaceList, so its values get quote stripping but no placeholder replacement.
    /// </summary>
    class eds_dummy_usage
    {
        public string Dummy0001
        {
            get;
            set;
        }

        public string Dummy0002
        {
            get;
            set;
        }

        public string Dummy0003
        {
            get;
            set;
        }

        public string Dummy0004
        {
            get;
            set;
        }

        public string Dummy0005
        {
            get;
            set;
        }

        public string Dummy0006
        {
            get;
            set;
        }

        public string Dummy0007
        {
            get;
            set;
        }

        /// <summary>
        /// Values are read with extract, with no fallback text supplied, and their double quotes
        /// are removed right away.
        /// </summary>
        public eds_dummy_usage(string macroline)
        {
            Dummy0001 = Helpers.extract(macroline, "Dummy0001");
            Dummy0001 = Dummy0001.Replace("\"", "");

            Dummy0002 = Helpers.extract(macroline, "Dummy0002");
            Dummy0002 = Dummy0002.Replace("\"", "");

            Dummy0003 = Helpers.extract(macroline, "Dummy0003");
            Dummy0003 = Dummy0003.Replace("\"", "");

            Dummy0004 = Helpers.extract(macroline, "Dummy0004");
            Dummy0004 = Dummy0004.Replace("\"", "");

            Dummy0005 = Helpers.extract(macroline, "Dummy0005");
            Dummy0005 = Dummy0005.Replace("\"", "");

            Dummy0006 = Helpers.extract(macroline, "Dummy0006");
            Dummy0006 = Dummy0006.Replace("\"", "");

            Dummy0007 = Helpers.extract(macroline, "Dummy0007");
            Dummy0007 = Dummy0007.Replace("\"", "");
        }

        /// <summary>
        /// As in the other sections, a Dummy000n key with an empty value is not written.
        /// </summary>
        public void write(TextWriter eds_file_writer)
        {
            eds_file_writer.WriteLine("[DummyUsage]");

            if (!String.IsNullOrEmpty(Dummy0001))
            {
                eds_file_writer.WriteLine("Dummy0001={0}", Dummy0001);
            }

            if (!String.IsNullOrEmpty(Dummy0002))
            {
                eds_file_writer.WriteLine("Dummy0002={0}", Dummy0002);
            }

            if (!String.IsNullOrEmpty(Dummy0003))
            {
                eds_file_writer.WriteLine("Dummy0003={0}", Dummy0003);
            }

            if (!String.IsNullOrEmpty(Dummy0004))
            {
                eds_file_writer.WriteLine("Dummy0004={0}", Dummy0004);
            }

            if (!String.IsNullOrEmpty(Dummy0005))
            {
                eds_file_writer.WriteLine("Dummy0005={0}", Dummy0005);
            }

            if (!String.IsNullOrEmpty(Dummy0006))
            {
                eds_file_writer.WriteLine("Dummy0006={0}", Dummy0006);
            }

            if (!String.IsNullOrEmpty(Dummy0007))
            {
                eds_file_writer.WriteLine("Dummy0007={0}", Dummy0007);
            }

            eds_file_writer.WriteLine();
        }
    }

    /// <summary>
    /// Collects every section of one EDS file. The four section fields stay null until their Set
    /// method runs, and write calls each of them without a check, so all four Set methods must have
    /// run before write.
    /// </summary>
    class eds_file
    {
        eds_file_info file_info;
        eds_device_info device_info;
        eds_comments comments;
        eds_dummy_usage dummy_usage;
        
        /// <summary>
        /// Filled by callers; list order is the order of both the numbered index list and the
        /// object entries.
        /// </summary>
        public List<eds_object> mandatory_objects;
        public List<eds_object> optional_objects;
        public List<eds_object> manufacturer_objects;

        /// <summary>
        /// The caller's list itself, not a copy. Each section applies it when it is built, so later
        /// changes to the list affect only sections set afterwards.
        /// </summary>
        ArrayList ReplaceList;

        public eds_file(ArrayList ReplaceListIn)
        {
            mandatory_objects = new List<eds_object>();
            optional_objects = new List<eds_object>();
            manufacturer_objects = new List<eds_object>();
            ReplaceList = ReplaceListIn;
        }

        /// <summary>
        /// Calling a Set method again replaces that section, so the last macro line given wins.
        /// </summary>
        public void SetEdsFileInfo(string macroline)
        {
            file_info = new eds_file_info(macroline, ReplaceList);
        }

        public void SetDeviceInfo(string macroline)
        {
            device_info = new eds_device_info(macroline, ReplaceList);
        }

        public void SetComments(string macroline)
        {
            comments = new eds_comments(macroline, ReplaceList);
        }

        public void SetDummyUsage(string macroline)
        {
            // No ReplaceList is passed, so DummyUsage values are not placeholder-replaced.
            dummy_usage = new eds_dummy_usage(macroline);
        }

        /// <summary>
        /// Writes the index list of one group: a header named after the enum value, the count as
        /// SupportedObjects, and one line per object numbered from 1 with its Index in uppercase
        /// hex; e.g. objects with Index 4096 and 4120 give 1=0x1000 and 2=0x1018.
        /// </summary>
        void write_objects_list(eds_objects_type objects_type, TextWriter eds_file_writer)
        {
            List<eds_object> objects_list = null;

            switch (objects_type)
            {
                case eds_objects_type.Mandatory:
                    {
                        objects_list = mandatory_objects;
                    }
                    break;
                case eds_objects_type.Optional:
                    {
                        objects_list = optional_objects;
                    }
                    break;
                case eds_objects_type.Manufacturer:
                    {
                        objects_list = manufacturer_objects;
                    }
                    break;
            }


            // Enum.GetName yields the member name, so the headers read [MandatoryObjects],
            // [OptionalObjects] and [ManufacturerObjects].
            eds_file_writer.WriteLine("[{0}Objects]", Enum.GetName(objects_type.GetType(), objects_type));

            eds_file_writer.WriteLine("SupportedObjects=" + objects_list.Count);

            for (int i = 0; i < objects_list.Count; i++)
            {
                eds_file_writer.WriteLine("{0}=0x{1:X}", (i + 1).ToString(), objects_list[i].Index);
            }
        }

        /// <summary>
        /// The output order is fixed: FileInfo, DeviceInfo, Comments, DummyUsage, then for each of
        /// the three groups its index list, a blank line and each object's own output. Most
        /// sections already end with a blank line, so the extra WriteLine after each leaves two
        /// blank lines there, and only one after Comments.
        /// </summary>
        public void write(TextWriter eds_file_writer)
        {
            file_info.write(eds_file_writer);
            eds_file_writer.WriteLine();

            device_info.write(eds_file_writer);
            eds_file_writer.WriteLine();

            comments.write(eds_file_writer);
            eds_file_writer.WriteLine();

            dummy_usage.write(eds_file_writer);
            eds_file_writer.WriteLine();

            //////////////////////////////////////////////////////////////////////////////////////////////
            // MANDATORY
            write_objects_list(eds_objects_type.Mandatory, eds_file_writer);
            // write_objects_list ends without a blank line, so this one separates the index list
            // from the first object's entry.
            eds_file_writer.WriteLine();

            foreach (eds_object o in mandatory_objects)
            {
                // Each object writes its own entry; any spacing between objects comes from
                // eds_object.write.
                o.write(eds_file_writer);
            }
            //////////////////////////////////////////////////////////////////////////////////////////////

            //////////////////////////////////////////////////////////////////////////////////////////////
            // OPTIONAL
            write_objects_list(eds_objects_type.Optional, eds_file_writer);
            eds_file_writer.WriteLine();

            foreach (eds_object o in optional_objects)
            {
                o.write(eds_file_writer);
            }
            //////////////////////////////////////////////////////////////////////////////////////////////

            //////////////////////////////////////////////////////////////////////////////////////////////
            // MANUFACTURER
            write_objects_list(eds_objects_type.Manufacturer, eds_file_writer);
            eds_file_writer.WriteLine();

            foreach (eds_object o in manufacturer_objects)
            {
                o.write(eds_file_writer);
            }
            //////////////////////////////////////////////////////////////////////////////////////////////
        }
    }
}
