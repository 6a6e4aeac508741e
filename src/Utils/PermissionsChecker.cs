/*
 * Tests whether the current process can write to a folder by creating, writing and deleting a
 * throwaway file with a GUID name. When createIfAbsent is true, the folder is created first. Any
 * failure returns false and puts the exception text in errorMessage. A finally block tries once
 * more to remove the probe file so it is not left behind.
 */
using System;
using System.Text;
using Ixvira.SmartRevit.Models;
using System.IO;
using Ac.Mui;

namespace Ixvira.SmartRevit.Utils
{
    /// <summary> Permissions checker utility class </summary>
    public static class PermissionsChecker
    {
        /// <summary>
        /// Checks whether write permissions exist for specified location
        /// </summary>
        /// <param name="path"> Path to check </param>
        /// <param name="errorMessage"> Error message to display and log </param>
        /// <param name="createIfAbsent"> Creates dir if absent </param>
        /// <returns>True if permissions are OK</returns>
        public static bool CheckPermissionsInFolder(string path, ref string errorMessage, bool createIfAbsent = true)
        {
            // Path.Combine runs outside the try, so a null path throws to the caller instead of
            // returning false.
            string fileName = Guid.NewGuid().ToString() + ".txt";
            string fullFileName = System.IO.Path.Combine(path, fileName);

            // Draws new GUIDs until the name is unused, so an existing file is never overwritten
            // or deleted by the probe.
            while (System.IO.File.Exists(fullFileName))
            {
                fileName = Guid.NewGuid().ToString() + ".txt";
                fullFileName = System.IO.Path.Combine(path, fileName);
            }

            try
            {
                if (createIfAbsent
                    && !System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // Reached when createIfAbsent is false and the folder is missing; the localized
                // message is formatted with path as its first argument.
                if (!System.IO.Directory.Exists(path))
                {
                    errorMessage = String.Format(Localization.GetString("messageExpectedDirectoryDoesNotExist"), path);
                    return false;
                }

                try
                {
                    using (FileStream fs = new FileStream(fullFileName, FileMode.Create))
                    {
                        using (StreamWriter writer = new StreamWriter(fs))
                        {
                            writer.WriteLine("testing permissions");
                        }
                    }
                    // If this delete throws, the catch below returns false even though the write
                    // worked, and the finally block retries the delete.
                    System.IO.File.Delete(fullFileName);
                    // On success errorMessage is left exactly as the caller passed it.
                    return true;
                }
                catch (UnauthorizedAccessException e)
                {
                    errorMessage = e.Message;
                    return false;
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    return false;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            finally
            {
                try
                {
                    if (System.IO.File.Exists(fullFileName))
                    {
                        System.IO.File.Delete(fullFileName);
                    }
                }
                catch
                { }
            }    
        }
    }
}
