/*
 * Creates a combined SCP file by writing a command file into the package folder and running the
 * HMI list generator on it. It relies on PackageHandler.extract having set the package folder, and
 * the call blocks until the generator exits.
 */
using System.IO;

namespace TelegramMapper
{
    public static class SCPmaker
    {
        public static void make(string mappingfilename, string application, string SCPfileName, bool DEBUGging)
        {
            string path_base = PackageHandler.path_base();

            string path_execution = System.AppDomain.CurrentDomain.BaseDirectory;

            string filepathname_ServicePack;
            string filepathname_HMIListgenerator;


            // When debugging, both tools are taken from fixed local paths. Otherwise the service
            // pack is copied from the program's folder into the package folder, overwriting any
            // copy already there.
            if (DEBUGging)
            {
                filepathname_ServicePack = @"C:\_WW\rms\32536\ServicePack.out";
                filepathname_HMIListgenerator = @"C:\_WW\rms\32092\HMIListGenerator.exe";
            }
            else
            {
                filepathname_ServicePack = Path.Combine(path_base, "ServicePack.out");
                System.IO.File.Copy(Path.Combine(path_execution, "ServicePack.out"), filepathname_ServicePack, true);

                filepathname_HMIListgenerator = Path.Combine(path_execution, "HMIListGenerator.exe");
            }

            // command.txt is always created in the package folder, replacing any earlier one, and
            // holds three lines. The second line names the application, and the third maps the
            // mapping file from the service pack path to the application path.
            StreamWriter stream = new StreamWriter(Path.Combine(path_base, "command.txt"));
            stream.WriteLine("2");
            stream.WriteLine("I " + application);
            stream.WriteLine("C /HD1FX/ServicePacks/" + mappingfilename + " /HD1FX/Obtanix/Applications/" + mappingfilename);
            stream.Flush();
            stream.Close();



            // The generator is given relative names and full paths; its working directory is
            // path_base, so both point at the same files. Names and paths are quoted, so one with
            // a blank stays one argument.
            string arguments = @"-combinedSCP """ + application + @""" 512 """ + mappingfilename + @""" command.txt ServicePack.out """ + Path.Combine(path_base, mappingfilename) + @""" """ + Path.Combine(path_base, "command.txt") + @""" """ + filepathname_ServicePack + @""" """ + Path.Combine(path_base, SCPfileName) + @"""";

            Processes.ExecuteCommand(path_base, filepathname_HMIListgenerator, arguments,true);

        }
    }
}
