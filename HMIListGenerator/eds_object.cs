/*
 * Holds one CANopen EDS object-dictionary entry and writes it as INI-style sections of key=value
 * lines. Slot 0 of each per-entry array describes the object itself, and slots 1 to SubNumber
 * describe its sub-objects. SubIndex gives each sub-object the sub-index number shown in its
 * section header. write produces a single section when SubNumber is 0. Otherwise it writes a
 * header section followed by one section per sub-object, each ended by a blank line.
 */
using System;
using System.IO;

namespace HMIListGenerator
{
    class eds_object
    {
        private static int _invalid_int_param = -1;

        public static int invalid_int_param
        {
            get {return _invalid_int_param;}
        }

        /// <summary>
        /// 0x2000 is the first index of the CANopen manufacturer-specific object range.
        /// </summary>
        private static readonly int _manufacturer_object_index_offset = 0x2000;

        public static int manufacturer_object_index_offset
        {
            get { return _manufacturer_object_index_offset; }
        }

        /// <summary>
        /// Object index printed in hex in every section header, e.g. 0x1018 appears as [1018].
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Count of sub-objects; 0 selects the single-section form in write.
        /// </summary>
        public int SubNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed SubIndex
        /// </summary>
        public int[] SubIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed ParameterName
        /// </summary>
        public string[] ParameterName
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed ObjectType
        /// </summary>
        public int[] ObjectType
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed AccessType
        /// </summary>
        public string[] AccessType
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed DataType
        /// </summary>
        public int[] DataType
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed PDOMapping
        /// </summary>
        public int[] PDOMapping
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed ObjFlags
        /// </summary>
        public string[] ObjFlags
        {
            get;
            set;
        }

        /// <summary>
        /// Access to the indexed DefaultValue
        /// </summary>
        public string[] DefaultValue
        {
            get;
            set;
        }


        /// <summary>
        /// SubIndex gets one slot per sub-object, while the other arrays get one extra slot at
        /// index 0 for the object itself. SubIndex values start at 0, so the caller sets them
        /// before write.
        /// </summary>
        public eds_object(int sub_numbers)
        {
            SubNumber = sub_numbers;

            SubIndex = new int[sub_numbers];

            ParameterName = new string[sub_numbers + 1];

            ObjectType = new int[sub_numbers + 1];

            AccessType = new string[sub_numbers + 1];

            DataType = new int[sub_numbers + 1];

            PDOMapping = new int[sub_numbers + 1];

            ObjFlags = new string[sub_numbers + 1];

            DefaultValue = new string[sub_numbers + 1];

            // clear all default fields
            for (int i = 0; i < sub_numbers + 1; i++) // sub_numbers + 1 to access sub_index 0
            {
                // Strings start empty, so an unset DefaultValue is left out by
                // write_default_value, and other unset keys print with nothing after "=".
                ParameterName[i] = "";

                ObjectType[i] = 0;

                AccessType[i] = "";

                DataType[i] = 0;

                PDOMapping[i] = 0;

                ObjFlags[i] = "";

                DefaultValue[i] = "";
            }
        }

        /// <summary>
        /// Writes the eds item index with out sub number e. g. [1018]
        /// </summary>
        /// <param name="eds_file_writer"></param>
        private void write_index(TextWriter eds_file_writer)
        {
            // {0:X} writes uppercase hex with no 0x prefix and no padding.
            eds_file_writer.WriteLine("[{0:X}]", Index);
        }

        /// <summary>
        /// Writes the eds item index with sub number e. g. [1018sub1]
        /// </summary>
        /// <param name="eds_file_writer"></param>
        /// <param name="subobject_index"></param>
        private void write_index_with_subindex(TextWriter eds_file_writer, int subobject_index)
        {
            // The header number comes from SubIndex[subobject_index], not from the loop position;
            // Index 0x1018 with SubIndex[1] = 1 gives [1018sub1].
            eds_file_writer.WriteLine("[{0:X}sub{1:X}]", Index, SubIndex[subobject_index]);
        }


        private void write_sub_number(TextWriter eds_file_writer)
        {
             // Two-digit hex with prefix: SubNumber 4 writes "SubNumber=0x04".
             eds_file_writer.WriteLine("SubNumber=0x{0:X2}", SubNumber);
        }

        private void write_parameter_name(TextWriter eds_file_writer, int object_subnumber)
        {
            eds_file_writer.WriteLine("ParameterName={0}", ParameterName[object_subnumber]);
        }

        private void write_object_type(TextWriter eds_file_writer, int object_subnumber)
        {
            eds_file_writer.WriteLine("ObjectType=0x{0:X2}", ObjectType[object_subnumber]);
        }

        private void write_access(TextWriter eds_file_writer, int object_subnumber)
        {
            eds_file_writer.WriteLine("AccessType={0}", AccessType[object_subnumber]);
        }

        private void write_data_type(TextWriter eds_file_writer, int object_subnumber)
        {
            eds_file_writer.WriteLine("DataType=0x{0:X2}", DataType[object_subnumber]);
        }

        private void write_pdo_mapping(TextWriter eds_file_writer, int object_subnumber)
        {
            // Unlike the other numeric keys, PDOMapping is written in decimal.
            eds_file_writer.WriteLine("PDOMapping={0}", PDOMapping[object_subnumber]);
        }

        private void write_object_flags(TextWriter eds_file_writer, int object_subnumber)
        {
            eds_file_writer.WriteLine("ObjFlags={0:X8}", ObjFlags[object_subnumber]);
        }

        private void write_default_value(TextWriter eds_file_writer, int object_subnumber)
        {
            // An empty DefaultValue suppresses the whole key line.
            if (DefaultValue[object_subnumber].Length != 0)
                eds_file_writer.WriteLine("DefaultValue={0}", DefaultValue[object_subnumber]);
        }
            
        
        /// <summary>
        /// writes eds everything after the comment until an emtpy line
        /// </summary>
        /// <param name="eds_file_writer"></param>
        public void write(TextWriter eds_file_writer)
        {
            try
            {
                // Plain object: all keys come from slot 0 in a single section.
                if (SubNumber == 0)
                {
                    write_index(eds_file_writer);
                    write_parameter_name(eds_file_writer, 0);
                    write_object_type(eds_file_writer, 0);
                    write_access(eds_file_writer, 0);
                    write_data_type(eds_file_writer, 0);
                    write_pdo_mapping(eds_file_writer, 0);
                    write_object_flags(eds_file_writer, 0);
                    write_default_value(eds_file_writer, 0);
                    eds_file_writer.WriteLine();
                }
                else
                {
                    // Compound object: the header section carries only SubNumber, name and object
                    // type from slot 0, with no access, data type or default value.
                    write_index(eds_file_writer);
                    write_sub_number(eds_file_writer);
                    write_parameter_name(eds_file_writer, 0);
                    write_object_type(eds_file_writer, 0);
                    eds_file_writer.WriteLine();

                    // Sub-object i reads its data from slot i + 1, because slot 0 belongs to the
                    // header section.
                    for (int i = 0; i < SubNumber; i++)
                    {
                        if (i + 1 > SubNumber)
                        {
                            string exception_str = string.Format("EDS file item 0x{0:X} has no sub number {1}", Index, SubNumber);
                            throw new SubNumberDidNotExist(exception_str);
                        }

                        write_index_with_subindex(eds_file_writer, i);
                        write_parameter_name(eds_file_writer, i + 1);
                        write_object_type(eds_file_writer, i + 1);
                        write_access(eds_file_writer, i +1);
                        write_data_type(eds_file_writer, i + 1);
                        write_pdo_mapping(eds_file_writer, i + 1); 
                        write_object_flags(eds_file_writer, i + 1); 

                        // The first sub-object gets default "1" when none was set; this writes
                        // into DefaultValue, so later calls and readers see "1" as well.
                        if ((i == 0) && (DefaultValue[i+1].Length == 0))
                            DefaultValue[i + 1] = "1";
                        write_default_value(eds_file_writer, i + 1);

                        // A blank line closes each sub-object section, as with the header section
                        // above.
                        eds_file_writer.WriteLine();
                    }
                }
            }
            catch (SubNumberDidNotExist e)
            {
                Console.WriteLine("SubNumberDidNotExist: {0}", e);
            }
        }
    }
}
