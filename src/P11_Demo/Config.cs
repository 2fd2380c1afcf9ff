/*
 * Reads settings from the config section of an INI file into public fields, and sets loaded only
 * when the file exists and has been parsed, so callers should check loaded before using the other
 * values.
 */
using IniParser.Model;
using IniParser;
using System;
using System.IO;
using System.Windows.Forms;

namespace P11_Demo
{
    public class Config
    {

        public string pfxFile;
        public string pfxPassword;

        public string sdkPath;

        public int RSA_bitSize;

        public bool loaded;
        


        public void load(string filename)
        {
            int size;

            FileIniDataParser parser = new FileIniDataParser();

            pfxFile = "";
            pfxPassword = "";

         
            loaded = false;

            if (File.Exists(filename))
            {
                IniData data = parser.ReadFile(filename);

                // get key:
                pfxFile = data["config"]["pfxFile"];

                

                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                 sdkPath = Path.Combine(baseDir, "cspOJSC.exe");


                // TryParse leaves size at 0 for a missing or non-numeric value, so "abc", "0" or
                // "-512" all fall back to a 1024-bit RSA size.
                int.TryParse(data["config"]["RSA_bitSize"], out size);
                if (size > 0)
                {
                    RSA_bitSize = size;
                }
                else
                {
                    RSA_bitSize = 1024;
                }

                loaded = true;
            }


        }

    }
}
