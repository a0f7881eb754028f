/*
 * Keeps game settings and progress as keyed values along two separate paths. The public Set, Get,
 * HasKey and DeleteAll methods pass straight through to Unity PlayerPrefs. The private SaveGame
 * and LoadGame pair instead writes two in-memory dictionaries to binary files under the data
 * folder, as a normal copy and a backup copy. LoadGame prefers the normal files and refreshes the
 * backup from them. If the normal files fail, it falls back to the backup and tries once per run
 * to rewrite the normal files, showing a popup with the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SaveManager
{
    /// <summary>
    /// Int pairs for the saveInts files; every ReadFile call clears and refills it.
    /// </summary>
    private static Dictionary<string, int> intValues = new Dictionary<string, int>();
    private static Dictionary<string, string> stringValues = new Dictionary<string, string>();
    /// <summary>
    /// Static, so LoadGame tries the backup-to-normal restore only once while the program runs;
    /// later backup loads skip the restore and its popups.
    /// </summary>
    public static bool triedRestoringFromFileTwo = false;
    public static bool fileTwoCorrupted = false;

    public static string GetSavesPath()
    {
        return string.Concat(Application.dataPath, "/", "SavesDir");
    }

    /// <summary>
    /// Any fileNum above 0 selects the backup file and 0 or below the normal one, e.g. 1 gives
    /// .../SavesDir/backup_saveInts.sav and 0 gives .../SavesDir/saveInts.sav.
    /// </summary>
    public static string GetIntsPath(int fileNum)
    {
        string s = string.Empty;
        if (fileNum > 0)
        {
            s = "backup_";
        }
        return GetSavesPath() + string.Format("/{0}saveInts.sav", s);
    }

    public static string GetStringsPath(int fileNum)
    {
        string s = string.Empty;
        if (fileNum > 0)
        {
            s = "backup_";
        }
        return GetSavesPath() + string.Format("/{0}saveStrings.sav", s);
    }

    private static void SaveGame()
    {
        Directory.CreateDirectory(GetSavesPath());

        // Both copies get the same dictionary contents; the bool results of the writes are not
        // checked here.
        WriteFile(0);
        WriteFile(1); //Save to backup
    }

    private static bool WriteFile(int fileNum)
    {
        return WriteFile(GetIntsPath(fileNum), GetStringsPath(fileNum));
    }

    /// <summary>
    /// Each file is a flat run of pairs: a length-prefixed string key from BinaryWriter, then
    /// either a 4-byte int or another length-prefixed string. Any exception makes it return false,
    /// and by then the ints file may already be replaced while the strings file is not.
    /// </summary>
    private static bool WriteFile(string intsPath, string stringsPath)
    {
        FileStream intsFs = null;
        BinaryWriter intsBw = null;
        FileStream stringsFs = null;
        BinaryWriter stringsBw = null;
        bool result = true;
        try
        {
            File.Delete(intsPath); //delete to make sure we replace
            intsFs = File.OpenWrite(intsPath);
            intsBw = new BinaryWriter(intsFs);
            foreach (KeyValuePair<string, int> kvp in intValues)
            {
                intsBw.Write(kvp.Key);
                intsBw.Write(kvp.Value);
            }
            intsBw.Close();
            intsFs.Close();

            File.Delete(stringsPath); //delete to make sure we replace
            stringsFs = File.OpenWrite(stringsPath);
            stringsBw = new BinaryWriter(stringsFs);
            foreach (KeyValuePair<string, string> kvp in stringValues)
            {
                stringsBw.Write(kvp.Key);
                stringsBw.Write(kvp.Value);
            }
            stringsBw.Close();
            stringsFs.Close();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            result = false;
        }
        finally
        {
            // Closes whatever an exception left open; closing an already closed stream or writer
            // has no effect.
            if (intsFs != null)
            {
                intsFs.Close();
            }
            if (intsBw != null)
            {
                intsBw.Close();
            }
            if (stringsFs != null)
            {
                stringsFs.Close();
            }
            if (stringsBw != null)
            {
                stringsBw.Close();
            }
        }

        return result;
    }

    private static void LoadGame()
    {
        Directory.CreateDirectory(GetSavesPath());
        // Only the ints files decide whether anything was saved; in that case the dictionaries are
        // left as they are.
        if (!File.Exists(GetIntsPath(0)) && !File.Exists(GetIntsPath(1)))
        {
            return; //First launch: nothing saved yet, nothing to restore
        }
        //Read the normal file, then write it to the backup file so the backup stays valid
        if (File.Exists(GetIntsPath(0)) && File.Exists(GetStringsPath(0)) && ReadFile(0))
        {
            WriteFile(1);
        } else if (File.Exists(GetIntsPath(1)) && File.Exists(GetStringsPath(1)) && ReadFile(1))
        {
            //Backup was read, write it to file one
            if (!triedRestoringFromFileTwo)
            {
                // Set before writing, so even a failed restore is not tried again in this run.
                triedRestoringFromFileTwo = true;
                if (WriteFile(0)) //Try to write to file zero (normal save file), but only once
                {
                    Singleton<PopupManager>.Instance.ShowPopupOneButton("Normal file could not be read, restored from backup.", null, true);
                } else
                {
                    Singleton<PopupManager>.Instance.ShowPopupOneButton("Normal save file could not be read, backup loaded but could not be retored. Please make sure your save files are not open.\n\nIf you have done this, restart your system and try again, or contact support at support@studio.example.", Application.Quit, true);
                }
            }
        } else
        {
            Singleton<PopupManager>.Instance.ShowPopupOneButton("Normal file and backup save files could not be read, please make sure your save files are not open.\n\nIf you have done this, restart your system and try again, or contact support at support@studio.example.", Application.Quit, true);
        }
    }

    private static bool ReadFile(int fileNum)
    {
        return ReadFile(GetIntsPath(fileNum), GetStringsPath(fileNum));
    }

    /// <summary>
    /// A missing file is not an error here: its dictionary stays empty and the result can still be
    /// true. For a repeated key the first value is kept. Any exception, such as a file cut off
    /// inside a pair, is logged as a warning and returns false, leaving whatever was read up to
    /// that point.
    /// </summary>
    private static bool ReadFile(string intsPath, string stringsPath)
    {
        FileStream fs = null;
        BinaryReader br = null;
        bool success = true;
        try
        {
            Directory.CreateDirectory(GetSavesPath());

            // Emptied first so entries from an earlier load can't mix with this file's.
            intValues.Clear();
            stringValues.Clear();

            if (File.Exists(intsPath))
            {
                fs = File.OpenRead(intsPath);
                br = new BinaryReader(fs);
                
                bool done = false;
                while (!done)
                {
                    // PeekChar gives -1 at the end of the stream, checked only between whole
                    // pairs.
                    if (br.PeekChar() == -1)
                    {
                        done = true;
                    } else
                    {
                        string k = br.ReadString();
                        int v = br.ReadInt32();
                        if (!intValues.ContainsKey(k))
                        {
                            intValues.Add(k, v); //Load all
                        }
                    }
                }
                fs.Close();
                br.Close();
            }

            if (File.Exists(stringsPath))
            {
                fs = File.OpenRead(stringsPath);
                br = new BinaryReader(fs);
                bool done = false;

                while (!done)
                {
                    if (br.PeekChar() == -1)
                    {
                        done = true;
                    } else
                    {
                        string k = br.ReadString();
                        string v = br.ReadString();
                        if (!stringValues.ContainsKey(k))
                        {
                            stringValues.Add(k, v); //Load all
                        }
                    }
                }
                fs.Close();
                br.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            success = false;
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();
            }
            if (br != null)
            {
                br.Close();
            }
        }

        return success;
    }

    /// <summary>
    /// Math.Round sends halves to the even neighbour, so 0.125 is stored as 12 and reads back as
    /// 0.12.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        // Stored as the nearest hundredth, e.g. 0.756 becomes 76 and reads back as 0.76.
        SetInt(key, (int)Math.Round(value * 100f)); //Set an int so there is no precision problems
    }

    public static float GetFloat(string key)
    {
        return GetInt(key) / 100f; //Get as int, then divide back; 1 = 0.01
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// A key never set reads as -1, so a stored -1 and a missing key look the same without HasKey.
    /// </summary>
    public static int GetInt(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return -1;
        }
        return PlayerPrefs.GetInt(key);
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, (value ? 1 : 0));
    }

    /// <summary>
    /// PlayerPrefs returns 0 for a missing key, which reads as false.
    /// </summary>
    public static bool GetBool(string key)
    {
        return (PlayerPrefs.GetInt(key) != 0);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// Clears only PlayerPrefs; the dictionaries and the .sav files are untouched.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
