/*
 * Saves workflow designs to, and lists them from, the user's isolated storage for the application.
 * SaveWorkflow writes the XDocument the design builds under the design's FileName. ListWorkflows
 * returns the names of stored .wox files with that extension removed. Each call opens and disposes
 * its own store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;

namespace DO.Workflows
{
    public class WorkflowFALC
    {
        #region FALC
        public static void SaveWorkflow(WorkflowDesign wfDesign)
        {
            using (var iso_store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces an existing file of the same name instead of failing.
                using (var iso_store_file_stream = new IsolatedStorageFileStream(wfDesign.FileName, FileMode.Create, iso_store))
                {
                    using (XmlWriter writer = XmlWriter.Create(iso_store_file_stream))
                    {
                        XDocument doc = wfDesign.Save();
                        doc.Save(writer);
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
        }

        public static List<String> ListWorkflows()
        {
            using (var iso_store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                List<string> wfNames = new List<string>();
                // Only files in the store's root match the pattern; subdirectories are not
                // searched.
                string[] fileNames = iso_store.GetFileNames("*.wox");
                if (fileNames != null && fileNames.Length > 0)
                {
                    foreach (string fileName in fileNames)
                    {
                        string baseName = fileName;
                        // Removes the extension, so "Orders.wox" becomes "Orders". A name without
                        // that exact lowercase suffix is kept as it is.
                        if (baseName.EndsWith(".wox"))
                            baseName = baseName.Substring(0, baseName.Length - ".wox".Length);
                        wfNames.Add(baseName);
                    }
                }
                return wfNames;
            }
        }
        #endregion
    }
}
