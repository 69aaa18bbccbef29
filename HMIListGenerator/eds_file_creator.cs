using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HMIListGenerator
{
    /// <summary>
    /// Writes an electronic data sheet from a macro file: args[1] is the macro file, args[2] the target .eds
    /// and every further argument a NAME=VALUE placeholder. The macro file's trimmed lines starting with
    /// EDSFILEINFO:, EDSDEVICEINFO:, EDSCOMMENTS: and EDSDUMMYUSAGE: give the four sections, and each line
    /// starting with EDSOBJECT: gives one object (no SubIndex) or one sub-entry, e.g.
    /// EDSOBJECT: Index(0x1018) SubIndex(1) ParameterName("Vendor ID") DataType(0x0007) AccessType("ro").
    /// </summary>
    class eds_file_creator
    {
        public eds_file_creator(string[] args)
        {
            if (args == null || args.Length < 3)
            {
                throw new EdsFileCreatorException("Wrong number of arguments.");
            }

            if (!File.Exists(args[1]))
            {
                string msg = "Invalid call parameters " + args[1] + ", cannot find this inputfile.";
                throw new EdsFileCreatorException(msg);
            }

            if (string.Equals(args[1].ToUpper(), args[2].ToUpper()))
            {
                string msg = "Invalid call parameters " + args[1] + " and " + args[2] + " are the same.";
                throw new EdsFileCreatorException(msg);
            }

            ArrayList ReplaceList = new ArrayList();
            for (int i = 3; i < args.Length; i++)
            {
                ReplaceList.Add(new EdsPlaceHolder(args[i]));
            }
            eds_file eds = new eds_file(ReplaceList);

            // The object lines grouped by Index, the indices in file order.
            List<int> indices = new List<int>();
            Dictionary<int, List<string>> objectLines = new Dictionary<int, List<string>>();

            foreach (string fileLine in File.ReadAllLines(args[1]))
            {
                string line = fileLine.Trim();
                if (line.StartsWith("EDSFILEINFO:"))
                {
                    eds.SetEdsFileInfo(line);
                }
                else if (line.StartsWith("EDSDEVICEINFO:"))
                {
                    eds.SetDeviceInfo(line);
                }
                else if (line.StartsWith("EDSCOMMENTS:"))
                {
                    eds.SetComments(line);
                }
                else if (line.StartsWith("EDSDUMMYUSAGE:"))
                {
                    eds.SetDummyUsage(line);
                }
                else if (line.StartsWith("EDSOBJECT:"))
                {
                    int index = IntField(line, "Index");
                    if (!objectLines.ContainsKey(index))
                    {
                        indices.Add(index);
                        objectLines[index] = new List<string>();
                    }
                    objectLines[index].Add(line);
                }
            }

            foreach (int index in indices)
            {
                // A line without SubIndex is the object itself (slot 0), the others are its sub-entries.
                List<string> subLines = objectLines[index].Where(l => IntField(l, "SubIndex") != eds_object.invalid_int_param)
                    .OrderBy(l => IntField(l, "SubIndex")).ToList();
                eds_object obj = new eds_object(subLines.Count);
                obj.Index = index;
                foreach (string line in objectLines[index].Except(subLines))
                {
                    SetFields(obj, 0, line);
                }
                for (int i = 0; i < subLines.Count; i++)
                {
                    obj.SubIndex[i] = IntField(subLines[i], "SubIndex");
                    SetFields(obj, i + 1, subLines[i]);
                }

                if (index >= eds_object.manufacturer_object_index_offset)
                {
                    eds.manufacturer_objects.Add(obj);
                }
                else if (index == 0x1000 || index == 0x1001 || index == 0x1018)
                {
                    eds.mandatory_objects.Add(obj);
                }
                else
                {
                    eds.optional_objects.Add(obj);
                }
            }

            using (TextWriter writer = new StreamWriter(File.Create(args[2])))
            {
                eds.write(writer);
            }
        }

        /// <summary>
        /// The integer field KEY(n), decimal or 0x hex; eds_object.invalid_int_param when not given. The key must
        /// follow whitespace or a comma, so Index does not match inside SubIndex.
        /// </summary>
        static int IntField(string line, string key)
        {
            return Helpers.GetINT(Helpers.extract(line, "[\\s,]" + key), eds_object.invalid_int_param);
        }

        /// <summary>
        /// Fills slot i of the object from one EDSOBJECT: line; a text field not given stays empty.
        /// </summary>
        static void SetFields(eds_object obj, int i, string line)
        {
            obj.ParameterName[i] = Helpers.extractString(line, "ParameterName", "") ?? "";
            obj.ObjectType[i] = IntField(line, "ObjectType");
            obj.DataType[i] = IntField(line, "DataType");
            obj.AccessType[i] = Helpers.extractString(line, "AccessType", "") ?? "";
            obj.PDOMapping[i] = IntField(line, "PDOMapping");
            obj.ObjFlags[i] = Helpers.extractString(line, "ObjFlags", "") ?? "";
            obj.DefaultValue[i] = Helpers.extractString(line, "DefaultValue", "") ?? "";
        }
    }
}
