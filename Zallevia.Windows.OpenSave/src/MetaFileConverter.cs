/*
 * Moves a sequencer project between memory and a ZIP archive of semicolon-separated text files,
 * and reads the resource tables that size each argument category. LoadResourceTable reads one CSV
 * per category, either from a local archive or over FTP, and turns each into a ResourceType
 * through ParseResourceCsvFile. SaveProject validates the project with CheckProjectHasErrrors and
 * pulls CNC program texts out of the previous archive. It then deletes the target and writes a
 * fresh archive holding PRG_NNNN.CSV sequence files, VARIABLE.CSV, one resource CSV per category
 * and Cnc_N.cnc files. OpenProject reverses this: it first restores argument values from
 * VARIABLE.CSV, then rebuilds sequence lines whose arguments are looked up by index in the lists
 * just filled. The field positions the Compose methods write must stay in step with the positions
 * the Parse methods read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using System.IO.Compression;
using Zallevia.Sequencer.Errors;
using Zallevia.Windows.Ftp;
using System.Globalization;

namespace Zallevia.Windows.OpenSave
{
    /// <summary>
    /// Holds no state besides the constant Separator; every method is static and works only on its
    /// parameters and on the files and lists those parameters name.
    /// </summary>
    public class MetaFileConverter
    {
        /// <summary>
        /// Field delimiter for every CSV composed here. Some parsers split on this constant and
        /// others on the literal ';', so changing it alone would stop files written with the new
        /// character from being read back by the methods that use the literal.
        /// </summary>
        public const char Separator = ';';

        /// <summary>
        /// Fills a fresh ResourceTable with one ResourceType per category, Input through Label, in
        /// a fixed order. With local true it reads &lt;Category&gt;.csv from the archive at
        /// resourcePath and ignores ip. With local false it downloads the same file names from a
        /// fixed directory on the FTP server at ip and ignores resourcePath. Two internal
        /// categories, Cnt and Pls, are added at the end with constant sizes. On Error the out
        /// table is the partly filled one, holding the categories read before the failure.
        /// </summary>
        public static FileManagementErrors LoadResourceTable(string resourcePath, string ip, bool local, out ResourceTable resourceTable)
        {
            // Assigned before the try so the out parameter is set on every return path, including
            // the early FTP returns and the catch.
            resourceTable = new ResourceTable();

            // Reused for every category; it holds the whole text of the most recently read CSV,
            // which is parsed before the next one replaces it.
            string data = default(string);
            // Stays null in FTP mode. Every use of archive below sits behind a local check, so the
            // null is never dereferenced on that path.
            ZipArchive archive = null;

            try
            {
                if (local)
                {
                    // Opened once and read for all categories. GetEntry returns null for a missing
                    // name, so a category file absent from the archive raises a
                    // NullReferenceException at Open, which the catch turns into Error.
                    archive = ZipFile.Open(resourcePath, ZipArchiveMode.Update); 
                }

                // IMPORT INPUT CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Input.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    // Downloads the file's text into data. Any result other than Ok ends the load
                    // at once with Error, leaving this and every later category unset in the
                    // table.
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Input.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType ItResource;

                // ParseResourceCsvFile only ever returns Ok. Its failures arrive as exceptions,
                // such as Int32.Parse on a non-numeric first field, and end in the catch.
                MetaFileConverter.ParseResourceCsvFile("Input", data, out ItResource);

                // Each category is stored under the same key as its file name, e.g. Input.csv
                // under "Input". SaveProject, OpenProject and CheckProjectHasErrrors look the
                // lists up by these same keys.
                resourceTable.SetArgument("Input", ItResource);

                // IMPORT OUTPUT CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Output.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Output.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType OutResource;

                MetaFileConverter.ParseResourceCsvFile("Output", data, out OutResource);

                resourceTable.SetArgument("Output", OutResource);

                // IMPORT FLAG CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Flag.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Flag.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                // Flag, Integer, Real and Timer follow the same read, parse and store steps as
                // Input and Output; only the file name and key change.
                ResourceType FlagResource;

                MetaFileConverter.ParseResourceCsvFile("Flag", data, out FlagResource);

                resourceTable.SetArgument("Flag", FlagResource);

                // IMPORT INTEGER CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Integer.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Integer.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType IntResource;

                MetaFileConverter.ParseResourceCsvFile("Integer", data, out IntResource);

                resourceTable.SetArgument("Integer", IntResource);

                // IMPORT REAL CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Real.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Real.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType RealResource;

                MetaFileConverter.ParseResourceCsvFile("Real", data, out RealResource);

                resourceTable.SetArgument("Real", RealResource);

                // IMPORT TIMER CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Timer.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Timer.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType TimResource;

                MetaFileConverter.ParseResourceCsvFile("Timer", data, out TimResource);

                resourceTable.SetArgument("Timer", TimResource);

                // IMPORT POSITION CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Position.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Position.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType PosResource;

                MetaFileConverter.ParseResourceCsvFile("Position", data, out PosResource);

                resourceTable.SetArgument("Position", PosResource);

                // IMPORT OFFSET CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Offset.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Offset.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }

                }

                ResourceType OffResource;

                MetaFileConverter.ParseResourceCsvFile("Offset", data, out OffResource);

                // Offset is kept in the resource table like the other categories.
                // ParseVariableCsvFile, however, reads and writes offset values through
                // project.CoordinateTable under the same name.
                resourceTable.SetArgument("Offset", OffResource);

                //IMPORT PALLETE CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Pallete.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Pallete.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType PalResource;

                MetaFileConverter.ParseResourceCsvFile("Pallete", data, out PalResource);

                // The key keeps this spelling. SaveProject, ParseVariableCsvFile and
                // ComposeVariableCsvFile use the same "Pallete" key and file name, so a rename has
                // to be made in all of them.
                resourceTable.SetArgument("Pallete", PalResource);

                // IMPORT CNC CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Cnc.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Cnc.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType CncResource;

                MetaFileConverter.ParseResourceCsvFile("Cnc", data, out CncResource);

                // SaveProject walks the Cnc list stored here to write one Cnc_N.cnc entry per
                // argument.
                resourceTable.SetArgument("Cnc", CncResource);

                // IMPORT COMMAND CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Command.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Command.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType CmdResource;

                MetaFileConverter.ParseResourceCsvFile("Command", data, out CmdResource);

                resourceTable.SetArgument("Command", CmdResource);

                // IMPORT PROGRAM CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Program.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Program.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType PrgResource;

                MetaFileConverter.ParseResourceCsvFile("Program", data, out PrgResource);

                // Operation argument code 21 in ParseProgramCsvFile is resolved against this list.
                resourceTable.SetArgument("Program", PrgResource);

                // IMPORT LABEL CSV
                if (local)
                {
                    StreamReader reader = new StreamReader(archive.GetEntry("Label.csv").Open());
                    data = reader.ReadToEnd();
                }
                else
                {
                    if (FTP_Manager.GetDataFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/res/Label.csv", out data) != FileManagementErrors.Ok)
                    {
                        return FileManagementErrors.Error;
                    }
                }

                ResourceType LabResource;

                MetaFileConverter.ParseResourceCsvFile("Label", data, out LabResource);

                // ParseProgramCsvFile resolves label operation arguments (code 1) from each
                // sequence's own Labels, not from this list.
                resourceTable.SetArgument("Label", LabResource);

                //INTERN
                resourceTable.SetArgument("Cnt", new ResourceType("Counter", 10, 16));
                // Cnt and Pls come from no file. They are built with fixed arguments 10 and 16, in
                // the two numeric positions that ParseResourceCsvFile fills with the first field
                // of the first data row and with the data-row count.
                resourceTable.SetArgument("Pls", new ResourceType("Pulse", 10, 16));

                if (local)
                {
                    // The archive is closed only after the last category has been read, because
                    // every category is read from this one open archive.
                    archive.Dispose();
                }
            }
            catch(Exception)
            {
                // Any exception — a missing entry, a failed read or a number that does not parse —
                // becomes Error; the exception itself is dropped.
                return FileManagementErrors.Error;
            }

            // Ok means every file-based category and both internal entries have been set.
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Writes the whole project to projectPath as a new ZIP archive and, on success, points
        /// SaveLocation and Name at it. Validation runs first and returns its own error code before
        /// any file is touched. CNC program texts held only in the previous archive are read from
        /// SaveLocation before projectPath is deleted, so saving over the same file keeps them.
        /// Failures inside the main block return Error after projectPath has already been deleted.
        /// </summary>
        public static FileManagementErrors SaveProject(string projectPath, Project project)
        {
            // The checks run in a fixed order and the first failure wins; for example, an offset
            // error is reported even when a position is also flagged.
            FileManagementErrors hasProjectError = CheckProjectHasErrrors(project);
            if (hasProjectError != FileManagementErrors.Ok)
            {
                return hasProjectError;
            }
                        
            // Only the file name without folder or extension is kept, e.g. "plant\cell1.zip" gives
            // "cell1". It becomes project.Name after a successful save.
            string pathWithoutExtension = Path.GetFileNameWithoutExtension(projectPath);
            
            // Reused for the text of every entry composed below. During the CNC pre-read it holds
            // the previous archive's VARIABLE.CSV.
            string data = "";
            // Holds CNC program texts from the previous archive, slot n-1 for Cnc_n.cnc, so
            // indexes 1 to 128 fit. Slots with no matching entry stay null.
            string[] dataCnc = new string[128];

            ZipArchive arch;
            StreamReader reader;

            // SaveLocation names the archive of the last successful save or open. This step sits
            // before the delete so that, when projectPath equals SaveLocation, the CNC texts are
            // read out before the file disappears.
            if (project.SaveLocation != null)
            {
                arch = ZipFile.Open(project.SaveLocation, ZipArchiveMode.Update);
                // In VARIABLE.CSV a Cnc argument is a row with type code 9 in field 0 and its
                // index in field 1.
                reader = new StreamReader(arch.GetEntry("VARIABLE.CSV").Open());
                data = reader.ReadToEnd();
                string[] lineParts;
                // Rows split on '\n' keep their trailing '\r' in the last field. The comparison
                // uses only fields 0 and 1, so that '\r' does not affect it.
                foreach (string element in data.Split('\n'))
                {
                    lineParts = element.Split(';');
                    if (lineParts[0] == "9")
                    {
                        // int.Parse drops leading zeros, so index 03 names Cnc_3.cnc, the same
                        // form the writer uses. The text goes into slot index-1, where the writer
                        // looks for Cnc_<index>. A missing entry throws here outside the try and
                        // reaches the caller.
                        reader = new StreamReader(arch.GetEntry("Cnc_" + int.Parse(lineParts[1]) + ".cnc").Open());
                        dataCnc[int.Parse(lineParts[1]) - 1] = reader.ReadToEnd();
                    }
                }
                reader.Close();
                // The previous archive is released before the delete below. When SaveLocation
                // equals projectPath, the delete would fail while the file is still held open.
                arch.Dispose();
            }

            // ZipArchiveMode.Create opens the file as a new file and throws if it already exists,
            // so an existing target is removed first.
            if (File.Exists(projectPath))
            {
                File.Delete(projectPath);
            }

            // Receives the Cnc list after all CSV entries are written; that list drives the
            // Cnc_N.cnc entries.
            ResourceType seqs;

            try
            {
                // Entry numbers start at 1 and follow the order of project.Sequences.
                // ParseProgramCsvFile pairs the files with sequences in that same order.
                int seqNr = 1;
                ZipArchive archive = ZipFile.Open(projectPath, ZipArchiveMode.Create);

                // SEQUENCES CSV
                foreach (Sequence sequence in project.Sequences)
                {
                    // Builds this sequence's text, with its VisibleName on the first row. data is
                    // overwritten for each sequence before being written.
                    ComposeProgramCsvFile(sequence.VisibleName, sequence.SequenceLines, out data);

                    // PRG XXXX CSV
                    try
                    {
                        string inter;
                        // Pads the number to four digits: 7 gives PRG_0007.CSV, 42 gives
                        // PRG_0042.CSV, 123 gives PRG_0123.CSV, and 1000 or more gets no padding.
                        if (seqNr < 10)
                        {
                            inter = "PRG_000";
                        }
                        else if (seqNr >= 10 && seqNr < 100)
                        {
                            inter = "PRG_00";
                        }
                        else if (seqNr >= 100 && seqNr < 1000)
                        {
                            inter = "PRG_0";
                        }
                        else
                        {
                            inter = "PRG_";
                        }

                        // In Create mode a ZipArchive lets only one entry be written at a time.
                        // Closing the writer flushes the text and ends this entry before the next
                        // CreateEntry.
                        StreamWriter writer = new StreamWriter(archive.CreateEntry(inter + seqNr.ToString() + ".CSV").Open());
                        writer.Write(data);
                        writer.Close();
                    }
                    catch (Exception)
                    {
                        // The archive is disposed so the file on disk is closed before returning;
                        // the entries already written remain in it.
                        archive.Dispose();
                        return FileManagementErrors.Error;
                    }

                    seqNr++;
                }

                // VARIABLE.CSV carries argument values and the offset. OpenProject reads it first,
                // and the next save's CNC pre-read scans it for code 9 rows.
                ComposeVariableCsvFile(project, out data);

                // VARIABLE CSV
                try
                {
                    // The order of entries inside the archive does not matter to the readers,
                    // which find every entry by name.
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("VARIABLE.CSV").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // INPUT CSV
                ComposeResourceCsvFile(project, "Input", out data);

                // Each resource CSV lists the category's indexes 1 to MaxIndex with generated
                // names, in the layout LoadResourceTable reads back through ParseResourceCsvFile.
                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Input.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // OUTPUT CSV
                ComposeResourceCsvFile(project, "Output", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Output.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // FLAG
                ComposeResourceCsvFile(project, "Flag", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Flag.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // INTEGER
                ComposeResourceCsvFile(project, "Integer", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Integer.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // REAL
                ComposeResourceCsvFile(project, "Real", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Real.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // TIMER
                ComposeResourceCsvFile(project, "Timer", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Timer.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // POSITION
                ComposeResourceCsvFile(project, "Position", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Position.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // OFFSET
                ComposeResourceCsvFile(project, "Offset", out data);

                // This CSV comes from the resource table's Offset entry. The offset values
                // themselves are stored in VARIABLE.CSV as the type 10 row.
                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Offset.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // PALLETE
                ComposeResourceCsvFile(project, "Pallete", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Pallete.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // CNC
                ComposeResourceCsvFile(project, "Cnc", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Cnc.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // COMMAND
                ComposeResourceCsvFile(project, "Command", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Command.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // PROGRAM
                ComposeResourceCsvFile(project, "Program", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Program.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // LABEL
                ComposeResourceCsvFile(project, "Label", out data);

                try
                {
                    StreamWriter writer = new StreamWriter(archive.CreateEntry("Label.csv").Open());
                    writer.Write(data);
                    writer.Close();
                }
                catch (Exception)
                {
                    archive.Dispose();
                    return FileManagementErrors.Error;
                }

                // CNC_XXXX.CNC
                project.ResourceTable.GetArgumentList("Cnc", out seqs);

                // One Cnc_<Index>.cnc entry is written per Cnc argument, with the Index as plain
                // digits, e.g. Cnc_3.cnc. That is the name the next save's pre-read looks for.
                foreach (IArgumentType cnc in seqs.ArgumentList)
                {
                    try
                    {
                        StreamWriter writer = new StreamWriter(archive.CreateEntry("Cnc_" + cnc.Index.ToString() + ".cnc").Open());
                        // A Path with extension .cnc is a file on disk and is copied in. Any other
                        // Path is the "Cnc_N" form that ParseVariableCsvFile assigns, whose text
                        // was read from the previous archive into dataCnc. The extension test is
                        // case-sensitive.
                        if (Path.GetExtension((cnc as Cnc).Path) != ".cnc")
                        {
                            // For example, Path "Cnc_3" becomes "3", so slot 2 is written — the
                            // text read earlier from Cnc_3.cnc. A slot that was never filled is
                            // null, and writing a null string writes nothing, giving an empty
                            // entry.
                            string result = (cnc as Cnc).Path.Replace("Cnc_", "");
                            writer.Write(dataCnc[Int32.Parse(result)-1]);
                        }
                        else
                        {
                            // File.ReadAllText throws when the file is missing or unreadable; the
                            // catch below turns that into Error.
                            writer.Write(File.ReadAllText((cnc as Cnc).Path));
                        }
                            
                        writer.Close();
                    }
                    catch (Exception)
                    {
                        archive.Dispose();
                        return FileManagementErrors.Error;
                    }
                }

                // Set only after every entry has been written, so a failed save leaves the
                // project's previous SaveLocation and Name values unchanged.
                project.SaveLocation = projectPath;
                project.Name = pathWithoutExtension;
                // Disposing writes the archive's central directory; until then the file on disk is
                // not a complete ZIP.
                archive.Dispose();
            }
            catch (Exception)
            {
                // ZipFile.Open failures and exceptions thrown by the Compose methods land here.
                return FileManagementErrors.Error;
            }
            
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Deletes the project file. A missing file gives Error rather than an exception, while
        /// File.Delete failures such as a denied access are not caught and reach the caller.
        /// </summary>
        public static FileManagementErrors DeleteProject(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                return FileManagementErrors.Ok;
            }
            else
            {
                return FileManagementErrors.Error;
            }
        }

        /// <summary>
        /// Fills an existing Project from the archive at projectPath. Variables go first because
        /// program lines refer to arguments by type code and index, and those lookups search the
        /// lists ParseVariableCsvFile has just added to. Both parsers only ever return Ok, so their
        /// failures reach the caller as exceptions, not as Error, and a failure part-way leaves the
        /// project partly filled. The project must already hold the resource lists and the Offset
        /// coordinate the parsers fetch.
        /// </summary>
        public static FileManagementErrors OpenProject(string projectPath, Project project)
        {
            if (ParseVariableCsvFile(projectPath, project) != FileManagementErrors.Ok)
            {
                return FileManagementErrors.Error;
            }

            if (ParseProgramCsvFile(projectPath, project) != FileManagementErrors.Ok)
            {
                return FileManagementErrors.Error;
            }

            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Turns a resource CSV into a ResourceType of the given type using two numbers. The first
        /// is the first field of the first data row (row 1, after the header); files written by
        /// ComposeResourceCsvFile put the type's Id there. The second is the number of pieces after
        /// the header minus one, which equals the data-row count when the text ends in a newline.
        /// Example: a header plus rows "4;1;..." and "4;2;..." ending in a newline split into 4
        /// pieces, giving 4 and 2.
        /// </summary>
        private static FileManagementErrors ParseResourceCsvFile(string type, string data, out ResourceType resourceType)
        {
            int maxIndex = 0;
            int numberOfData = 0;

            string[] entries = data.Split('\n');

            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = entries[i].Split(Separator);

                // Only row 1 is parsed as a number; when there is no data row the first number
                // stays 0. The '\r' left by splitting CRLF lines on '\n' is removed first.
                if (i == 1)
                {
                    maxIndex = Int32.Parse(parts[0].Replace("\r", ""));
                }

                // NUMBER OF VARIABLES
                if (i > 0)
                {
                    numberOfData++;
                }
            }

            // Subtracts the empty piece that follows the final newline. Empty text, or a header
            // without a newline, gives -1; a last data row without a newline is not counted.
            numberOfData -= 1;

            resourceType = new ResourceType(type, maxIndex, numberOfData);
            // Always Ok; numbers that do not parse throw instead.
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Reads VARIABLE.CSV from the archive and applies each row by the type code in field 0: 2
        /// Input, 3 Output, 4 Flag, 5 Integer, 6 Real, 7 Timer, 8 Position, 9 Cnc, 10 offset, 11
        /// pallet cell. For argument rows it calls AddArgument with the index in field 1 and the
        /// name in field 12, then sets values on every listed argument carrying that index. Rows
        /// whose first field is anything else, blank lines included, are skipped. Numbers use the
        /// invariant culture, as ComposeVariableCsvFile writes them. Exceptions are not caught.
        /// </summary>
        private static FileManagementErrors ParseVariableCsvFile(string projectPath, Project project)
        {
            ZipArchive archive = ZipFile.Open(projectPath, ZipArchiveMode.Update);
            StreamReader reader = new StreamReader(archive.GetEntry("VARIABLE.CSV").Open());
            string data = reader.ReadToEnd();

            // Each list is fetched once, before the loop; rows of every type then go to the list
            // fetched here.
            ResourceType input;
            project.ResourceTable.GetArgumentList("Input", out input);
            ResourceType output;
            project.ResourceTable.GetArgumentList("Output", out output);
            ResourceType flag;
            project.ResourceTable.GetArgumentList("Flag", out flag);
            ResourceType integer;
            project.ResourceTable.GetArgumentList("Integer", out integer);
            ResourceType real;
            project.ResourceTable.GetArgumentList("Real", out real);
            ResourceType timer;
            project.ResourceTable.GetArgumentList("Timer", out timer);
            ResourceType cnc;
            project.ResourceTable.GetArgumentList("Cnc", out cnc);
            ResourceType position;
            project.ResourceTable.GetArgumentList("Position", out position);
            ResourceType pallete;
            project.ResourceTable.GetArgumentList("Pallete", out pallete);
            // Offset values live in the coordinate table, not in the resource list that
            // LoadResourceTable filled under the same name.
            CoordinateType offsets;
            project.CoordinateTable.GetArguments("Offset", out offsets);

            foreach (string line in data.Split('\n'))
            {
                // Splits on the literal ';', the same character as Separator. The last field, 12,
                // carries the '\r' that splitting CRLF lines on '\n' leaves, which is why every
                // name goes through Replace.
                string[] allParts = line.Split(';');

                if (allParts[0] == "2")
                {
                    // Inputs have no value column; only the index and name are restored, and the
                    // name is also set again on the matching argument.
                    input.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in input.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            argumentType.Name = allParts[12].Replace("\r", "");
                        }
                    }
                }

                if (allParts[0] == "3")
                {
                    output.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in output.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            // 1 sets true and 0 sets false. Any other number leaves the value
                            // unchanged, and text that is not a number throws.
                            if (Int32.Parse(allParts[2]) == 1)
                            {
                                (argumentType as Output).Value = true;
                            }
                            else if (Int32.Parse(allParts[2]) == 0)
                            {
                                (argumentType as Output).Value = false;
                            }
                            argumentType.Name = allParts[12].Replace("\r", "");
                        }
                    }
                }

                if (allParts[0] == "4")
                {
                    flag.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in flag.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            // Same 1/0 mapping as outputs; here the name is given only through
                            // AddArgument.
                            if (Int32.Parse(allParts[2]) == 1)
                            {
                                (argumentType as Flag).Value = true;
                            }
                            else if (Int32.Parse(allParts[2]) == 0)
                            {
                                (argumentType as Flag).Value = false;
                            }
                        }
                    }
                }

                if (allParts[0] == "5")
                {
                    // Integer and Timer values are parsed as Int16, so field 2 must lie between
                    // -32768 and 32767 or Parse throws OverflowException.
                    integer.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in integer.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            (argumentType as Integer).Value = Int16.Parse(allParts[2], CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (allParts[0] == "6")
                {
                    // float.Parse with the invariant culture reads the '.' decimal point
                    // ComposeVariableCsvFile writes, whatever the current culture; e.g. "2.5"
                    // reads as 2.5 on a system that uses a decimal comma.
                    real.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in real.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            (argumentType as Real).Value = float.Parse(allParts[2], CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (allParts[0] == "7")
                {
                    timer.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in timer.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            (argumentType as Timer).Value = Int16.Parse(allParts[2], CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (allParts[0] == "8")
                {
                    // Fields 2 to 7 hold X, Y, Z, Vel, Acc and Dec in the order
                    // ComposeVariableCsvFile writes them.
                    position.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in position.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            (argumentType as Position).X = double.Parse(allParts[2], CultureInfo.InvariantCulture);
                            (argumentType as Position).Y = double.Parse(allParts[3], CultureInfo.InvariantCulture);
                            (argumentType as Position).Z = double.Parse(allParts[4], CultureInfo.InvariantCulture);
                            (argumentType as Position).Vel = double.Parse(allParts[5], CultureInfo.InvariantCulture);
                            (argumentType as Position).Acc = double.Parse(allParts[6], CultureInfo.InvariantCulture);
                            (argumentType as Position).Dec = double.Parse(allParts[7], CultureInfo.InvariantCulture);
                        }
                    }                  
                }

                if (allParts[0] == "9")
                {
                    // Field 2 holds the Path saved with the project but is not read back. Path
                    // becomes "Cnc_" plus the index, e.g. "Cnc_3" — a form without an extension
                    // that SaveProject takes as text to copy from the previous archive's
                    // Cnc_3.cnc.
                    cnc.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));

                    foreach (var argumentType in cnc.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            (argumentType as Cnc).Path = "Cnc_" + argumentType.Index;
                        }
                    }
                }

                // One row per grid cell, as ComposeVariableCsvFile writes them: fields 2 and 3 row and
                // column, 4 and 5 the cell's X and Y, then Z, Vel, Acc, Dec, ZClearance and R.
                // Cell (1, 1) adds the pallet with its own values, the largest row and column give
                // the grid size, and cells (2, 1) and (1, 2) give the steps DeltaX and DeltaY.
                if (allParts[0] == "11")
                {
                    // Row and column must parse as Int16. Only cell (1, 1) adds the pallet, so
                    // later cells update it only if that cell came first, as
                    // ComposeVariableCsvFile writes it.
                    short row = Int16.Parse(allParts[2]);
                    short column = Int16.Parse(allParts[3]);
                    if (row == 1 && column == 1)
                    {
                        pallete.AddArgument(Int32.Parse(allParts[1]), allParts[12].Replace("\r", ""));
                    }

                    foreach (var argumentType in pallete.ArgumentList)
                    {
                        if (argumentType.Index == Int32.Parse(allParts[1]))
                        {
                            Pallete pal = argumentType as Pallete;
                            double x = double.Parse(allParts[4], CultureInfo.InvariantCulture);
                            double y = double.Parse(allParts[5], CultureInfo.InvariantCulture);
                            if (row == 1 && column == 1)
                            {
                                pal.X = x;
                                pal.Y = y;
                                pal.Z = double.Parse(allParts[6], CultureInfo.InvariantCulture);
                                pal.Vel = double.Parse(allParts[7], CultureInfo.InvariantCulture);
                                pal.Acc = double.Parse(allParts[8], CultureInfo.InvariantCulture);
                                pal.Dec = double.Parse(allParts[9], CultureInfo.InvariantCulture);
                                pal.ZClearance = double.Parse(allParts[10], CultureInfo.InvariantCulture);
                                pal.R = double.Parse(allParts[11], CultureInfo.InvariantCulture);
                            }
                            // Decimal keeps 15 significant digits of a double, so the step
                            // reads back as typed, e.g. 0.3 - 0.1 gives 0.2.
                            if (row == 2 && column == 1)
                            {
                                pal.DeltaX = (double)((decimal)x - (decimal)pal.X);
                            }
                            if (row == 1 && column == 2)
                            {
                                pal.DeltaY = (double)((decimal)y - (decimal)pal.Y);
                            }
                            // Row and Column grow to the largest values seen; cells up to (2, 3)
                            // give Row 2 and Column 3. A pallet saved with Row or Column 0 has no
                            // cells in the file, so reading adds nothing for it.
                            pal.Row = Math.Max(pal.Row, row);
                            pal.Column = Math.Max(pal.Column, column);
                        }
                    }
                }

                // The offset row has type code 10. Field 1, written as 1, is ignored; fields 2 to
                // 4 are X, Y and Z.
                if (allParts[0] == "10")
                {
                    offsets.X = double.Parse(allParts[2], CultureInfo.InvariantCulture);
                    offsets.Y = double.Parse(allParts[3], CultureInfo.InvariantCulture);
                    offsets.Z = double.Parse(allParts[4], CultureInfo.InvariantCulture);
                }
            }

            archive.Dispose();

            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Rebuilds each sequence's lines from its PRG_NNNN.CSV. The column layout is the one
        /// ComposeProgramCsvFile writes: 0–1 label, 2–6 first condition (argument type, argument
        /// index, command group, command, value), 7–8 first logic operator, 9–13 second condition,
        /// 14–15 second logic operator, 16–20 third condition, 21–22 operation command, 23–24
        /// operation argument, 25–28 row, row number, column and column number, 29–30
        /// after-operation command, 31–32 its argument, 33 its value, 34 label name, and on the
        /// first row 35 the sequence name. Codes that match no branch leave that part unset.
        /// </summary>
        private static FileManagementErrors ParseProgramCsvFile(string projectPath, Project project)
        {
            // File number of the sequence being read, matched to project.Sequences in order from
            // 1, as SaveProject numbers them.
            int seqNr = 1;
            int lineN = 1;

            string fileNr = "";

            ZipArchive archive = ZipFile.Open(projectPath, ZipArchiveMode.Update);
            ZipArchiveEntry entry;

            // CREATE SEQUENCE/SUBSEQUENCE
            for (int i = 0; i < 16; i++)
            {
                // Looks for PRG_0001.CSV to PRG_0016.CSV; files numbered above 16 are not looked
                // for. Each file present other than PRG_0001 adds a sequence, since the project's
                // existing first sequence takes PRG_0001. Example: files 0001 to 0003 add two
                // sequences.
                if (i + 1 < 10)
                {
                    fileNr = "PRG_000" + (i + 1) + ".CSV";
                }
                else if (i + 1 >= 10 && i + 1 < 100)
                {
                    fileNr = "PRG_00" + (i + 1) + ".CSV";
                }
                else if (i + 1 >= 100 && i + 1 < 1000)
                {
                    fileNr = "PRG_0" + (i + 1) + ".CSV";
                }
                else
                {
                    fileNr = "PRG_000" + (i + 1) + ".CSV";
                }

                entry = archive.GetEntry(fileNr);

                // GetEntry returns null for a missing name, and Contains(null) is false, so this
                // holds only when the entry exists.
                if (archive.Entries.Contains(entry))
                {
                    if(fileNr != "PRG_0001.CSV")
                    project.AddSequence();
                }
            }

            ResourceType Output;
            project.ResourceTable.GetArgumentList("Output", out Output);

            foreach (Sequence sequence in project.Sequences)
            {
                string inter;
                if (seqNr < 10)
                {
                    inter = "PRG_000";
                }
                else if (seqNr >= 10 && seqNr < 100)
                {
                    inter = "PRG_00";
                }
                else if (seqNr >= 100 && seqNr < 1000)
                {
                    inter = "PRG_0";
                }
                else
                {
                    inter = "PRG_000";
                }

                // Same four-digit naming as SaveProject for numbers below 1000; e.g. seqNr 12
                // gives PRG_0012.CSV.
                fileNr = inter + seqNr + ".CSV";
                entry = archive.GetEntry(fileNr);

                // The whole file is split on '\n', so each row keeps its trailing '\r' in its last
                // field, and the final newline leaves one empty piece at the end.
                string[] lines = new StreamReader(entry.Open()).ReadToEnd().Split('\n');

                for (int j = 0; j < lines.Length; j++)
                {
                    // Adds one line per piece from index 2 on, lines.Length - 2 in all. A sequence
                    // holding one line beforehand ends with lines.Length - 1 lines, one per
                    // written row; the empty last piece gets none. Example: three rows give four
                    // pieces and two added lines.
                    if (j > 1)
                    {
                        sequence.AddSequence();
                    }
                }

                // First pass restores the sequence name and every line's label before any
                // operation is read. This lets a label operation argument (code 1) in the second
                // pass find a label defined on a later line.
                lineN = 0;

                foreach (SequenceLine line in sequence.SequenceLines)
                {
                    string[] parts = lines[lineN].Split(';');

                    // SEQUENCE NAME
                    if (lineN == 0)
                    {
                        // Field 35 exists only on the first row. It is written as "// " plus the
                        // name; the prefix and the trailing '\r' are stripped.
                        parts[35] = parts[35].Replace("// ", "");
                        parts[35] = parts[35].Replace("\r", "");
                        sequence.VisibleName = parts[35];
                    }

                    // LABEL
                    if ((parts[0]) != "")
                    {
                        // Field 34 holds the label name behind the same "// " prefix. Field 0
                        // carries the label's Id when the line had a Tag at save time, and an
                        // empty field 0 skips this step.
                        parts[34] = parts[34].Replace("// ", "");
                        parts[34] = parts[34].Replace("\r", "");

                        // The first line came with the sequence and its own label. A label of
                        // another index gives way to the saved one, which is added; the label of
                        // that index is then renamed and tagged.
                        if(lineN == 0)
                        {
                            if (line.Tag != null && line.Tag.Index != Int32.Parse(parts[1]))
                            {
                                sequence.Labels.DeleteArgument(line.Tag.Index);
                            }
                            sequence.Labels.AddArgument(Int32.Parse(parts[1]), parts[34]);
                            foreach (IArgumentType argument in sequence.Labels.ArgumentList)
                            {
                                if (Int32.Parse(parts[1]) == argument.Index)
                                {
                                    argument.Name = parts[34];
                                    line.Tag = argument;
                                }
                            }
                        }

                        if (lineN != 0)
                        {
                            // Later rows add the label with its saved name and tag the line with
                            // the argument of that index.
                            sequence.Labels.AddArgument(Int32.Parse(parts[1]), parts[34]);

                            foreach (IArgumentType argument in sequence.Labels.ArgumentList)
                            {
                                if (Int32.Parse(parts[1]) == argument.Index)
                                {
                                    line.Tag = argument;
                                }
                            }
                        }
                    }

                    lineN++;
                }

                // Second pass over the same rows: repeats the label step, then reads every other
                // column into the line in the order the summary lists.
                lineN = 0;
                // SequenceLine
                foreach (SequenceLine line in sequence.SequenceLines)
                {
                    string[] parts = lines[lineN].Split(Separator);

                    // LABEL
                    if ((parts[0]) != "")
                    {
                        parts[34] = parts[34].Replace("// ", "");
                        parts[34] = parts[34].Replace("\r", "");

                        if (lineN == 0)
                        {
                            // The first row's label was added in the first pass, so here it is
                            // only renamed and the line tagged again.
                            foreach (IArgumentType argument in sequence.Labels.ArgumentList)
                            {
                                if (Int32.Parse(parts[1]) == argument.Index)
                                {
                                    argument.Name = parts[34];
                                    line.Tag = argument;
                                }
                            }
                        }

                        if(lineN != 0)
                        {
                            // Later rows call AddArgument again with the same index and name as in
                            // the first pass, then re-tag the line.
                            sequence.Labels.AddArgument(Int32.Parse(parts[1]), parts[34]);

                            foreach (IArgumentType argument in sequence.Labels.ArgumentList)
                            {
                                if (Int32.Parse(parts[1]) == argument.Index)
                                {
                                    line.Tag = argument;
                                }
                            }
                        }
                    }

                    // ROW, ROW NO, COLUMN, COLUMN NO
                    Int16.TryParse(parts[25], out line._row);
                    // TryParse writes 0 on failure, so an empty or non-numeric field leaves row,
                    // row number, column or column number at 0 instead of throwing, unlike the
                    // Int32.Parse calls elsewhere in this method.
                    Int16.TryParse(parts[26], out line._rowNo);
                    Int16.TryParse(parts[27], out line._column);
                    Int16.TryParse(parts[28], out line._columnNo);

                    //
                    //CONDITION 1
                    //   
                    if (parts[2] != "")
                    {
                        // A new parameter replaces the line's FirstCondition. ArgumentType is set
                        // only when field 3 matches an argument index in the list chosen by field
                        // 2. Codes 2 to 9 stand for Input, Output, Flag, Integer, Real, Timer,
                        // Position and Cnc, the same codes VARIABLE.CSV uses.
                        line.FirstCondition = new SequenceParameter("0");
                        // INPUT
                        if (Int32.Parse(parts[2]) == 2)
                        {
                            project.ResourceTable.GetArgumentList("Input", out ResourceType input);

                            foreach (IArgumentType argument in input.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        //OUTPUT
                        if (Int32.Parse(parts[2]) == 3)
                        {
                            project.ResourceTable.GetArgumentList("Output", out ResourceType output);

                            foreach (IArgumentType argument in output.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // FLAG
                        if (Int32.Parse(parts[2]) == 4)
                        {
                            project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

                            foreach (IArgumentType argument in flag.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // INTEGER
                        if (Int32.Parse(parts[2]) == 5)
                        {
                            project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

                            foreach (IArgumentType argument in integer.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // REAL
                        if (Int32.Parse(parts[2]) == 6)
                        {
                            project.ResourceTable.GetArgumentList("Real", out ResourceType real);

                            foreach (IArgumentType argument in real.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // TIMER
                        if (Int32.Parse(parts[2]) == 7)
                        {
                            project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

                            foreach (IArgumentType argument in timer.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // POSITION
                        if (Int32.Parse(parts[2]) == 8)
                        {
                            project.ResourceTable.GetArgumentList("Position", out ResourceType position);

                            foreach (IArgumentType argument in position.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }
                        // CNC
                        if (Int32.Parse(parts[2]) == 9)
                        {
                            project.ResourceTable.GetArgumentList("Cnc", out ResourceType cnc);

                            foreach (IArgumentType argument in cnc.ArgumentList)
                            {
                                if (Int32.Parse(parts[3]) == argument.Index)
                                {
                                    line.FirstCondition.ArgumentType = argument;
                                }
                            }
                        }
                    }

                    //COMMAND
                    if (parts[4] != "")
                    {
                        // Condition commands use group 20 with sub-codes 1 Equal, 2 Unequal, 3
                        // Lower Than, 4 Greater Than, 5 Lower Equal and 6 Greater Equal, and each
                        // match sets HasValue to false. Any other group or sub-code sets no
                        // CommandType here.
                        if (Int32.Parse(parts[4]) == 20)
                        {
                            if (Int32.Parse(parts[5]) == 1)
                            {
                                line.FirstCondition.CommandType = new CommandType("Equal", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;

                                // For inputs, outputs and flags the value is stored as 1 or 0 and
                                // turned back into "true" or "false", the reverse of what
                                // ComposeProgramCsvFile writes. An empty field (a value that was
                                // not valid when saved) leaves the value unset. Other types keep the text as
                                // written.
                                if (Int32.Parse(parts[2]) == 2 || Int32.Parse(parts[2]) == 3 || Int32.Parse(parts[2]) == 4)
                                {
                                    if (parts[6] == "1")
                                    {
                                        line.FirstCondition.Value = "true";
                                    }
                                    else if (parts[6] == "0")
                                    {
                                        line.FirstCondition.Value = "false";
                                    }
                                }
                                else
                                {
                                    line.FirstCondition.Value = parts[6];
                                }
                            }

                            if (Int32.Parse(parts[5]) == 2)
                            {
                                line.FirstCondition.CommandType = new CommandType("Unequal", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;

                                if (Int32.Parse(parts[2]) == 2 || Int32.Parse(parts[2]) == 3 || Int32.Parse(parts[2]) == 4)
                                {
                                    if (parts[6] == "1")
                                    {
                                        line.FirstCondition.Value = "true";
                                    }
                                    else if (parts[6] == "0")
                                    {
                                        line.FirstCondition.Value = "false";
                                    }
                                }
                                else
                                {
                                    line.FirstCondition.Value = parts[6];
                                }
                            }

                            // The lower and greater comparisons copy field 6 as text for every
                            // argument type, with no 1/0 conversion.
                            if (Int32.Parse(parts[5]) == 3)
                            {
                                line.FirstCondition.CommandType = new CommandType("Lower Than", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;
                                line.FirstCondition.Value = parts[6];
                            }

                            if (Int32.Parse(parts[5]) == 4)
                            {
                                line.FirstCondition.CommandType = new CommandType("Greater Than", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;
                                line.FirstCondition.Value = parts[6];
                            }

                            if (Int32.Parse(parts[5]) == 5)
                            {
                                line.FirstCondition.CommandType = new CommandType("Lower Equal", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;
                                line.FirstCondition.Value = parts[6];
                            }

                            if (Int32.Parse(parts[5]) == 6)
                            {
                                line.FirstCondition.CommandType = new CommandType("Greater Equal", Int32.Parse(parts[4]), Int32.Parse(parts[5]));
                                line.FirstCondition.HasValue = false;
                                line.FirstCondition.Value = parts[6];
                            }
                        }
                    }

                    //
                    //CONDITION 2
                    //   
                    if (parts[7] != "")
                    {
                        // The second condition's argument and command are read only when the logic
                        // operator field 7 is non-empty. Logic1 uses group 20 with 30 Or, 31 And
                        // and 32 Xor.
                        line.SecondCondition = new SequenceParameter("0");
                        // LOGIC OPERATOR 1
                        if (Int32.Parse(parts[7]) == 20)
                        {
                            if (Int32.Parse(parts[8]) == 30)
                            {
                                line.Logic1 = new CommandType("Or", Int32.Parse(parts[7]), Int32.Parse(parts[8]), false);
                            }
                            if (Int32.Parse(parts[8]) == 31)
                            {
                                line.Logic1 = new CommandType("And", Int32.Parse(parts[7]), Int32.Parse(parts[8]), false);
                            }
                            if (Int32.Parse(parts[8]) == 32)
                            {
                                line.Logic1 = new CommandType("Xor", Int32.Parse(parts[7]), Int32.Parse(parts[8]), false);
                            }
                        }
                     
                        // INPUT
                        if (parts[9] != "")
                        {
                            // Field 9 gives the argument type and field 10 the index, resolved
                            // against the same lists as the first condition.
                            if (Int32.Parse(parts[9]) == 2)
                            {
                                project.ResourceTable.GetArgumentList("Input", out ResourceType input);

                                foreach (var argument in input.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            //OUTPUT
                            if (Int32.Parse(parts[9]) == 3)
                            {
                                project.ResourceTable.GetArgumentList("Output", out ResourceType output);

                                foreach (var argument in output.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // FLAG
                            if (Int32.Parse(parts[9]) == 4)
                            {
                                project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

                                foreach (var argument in flag.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // INTEGER
                            if (Int32.Parse(parts[9]) == 5)
                            {
                                project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

                                foreach (var argument in integer.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // REAL
                            if (Int32.Parse(parts[9]) == 6)
                            {
                                project.ResourceTable.GetArgumentList("Real", out ResourceType real);

                                foreach (var argument in real.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // TIMER
                            if (Int32.Parse(parts[9]) == 7)
                            {
                                project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

                                foreach (var argument in timer.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // POSITION
                            if (Int32.Parse(parts[9]) == 8)
                            {
                                project.ResourceTable.GetArgumentList("Position", out ResourceType position);

                                foreach (var argument in position.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }

                            // CNC
                            if (Int32.Parse(parts[9]) == 9)
                            {
                                project.ResourceTable.GetArgumentList("Cnc", out ResourceType cnc);

                                foreach (var argument in cnc.ArgumentList)
                                {
                                    if (Int32.Parse(parts[10]) == argument.Index)
                                    {
                                        line.SecondCondition.ArgumentType = argument;
                                    }
                                }
                            }
                        }

                        //COMMAND
                        if(parts[11] != "")
                        {
                            // Same command codes as the first condition, read from fields 11 and
                            // 12. The value is in field 13, and field 9 decides whether 1/0 maps
                            // to true/false (inputs, outputs and flags).
                            if (Int32.Parse(parts[11]) == 20)
                            {
                                if (Int32.Parse(parts[12]) == 1)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Equal", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;

                                    if (Int32.Parse(parts[9]) == 2 || Int32.Parse(parts[9]) == 3 || Int32.Parse(parts[9]) == 4)
                                    {
                                        if (parts[13] == "1")
                                        {
                                            line.SecondCondition.Value = "true";
                                        }
                                        else if (parts[13] == "0")
                                        {
                                            line.SecondCondition.Value = "false";
                                        }
                                    }
                                    else
                                    {
                                        line.SecondCondition.Value = parts[13];
                                    }
                                }

                                if (Int32.Parse(parts[12]) == 2)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Unequal", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;

                                    if (Int32.Parse(parts[9]) == 2 || Int32.Parse(parts[9]) == 3 || Int32.Parse(parts[9]) == 4)
                                    {
                                        if (parts[13] == "1")
                                        {
                                            line.SecondCondition.Value = "true";
                                        }
                                        else if (parts[13] == "0")
                                        {
                                            line.SecondCondition.Value = "false";
                                        }
                                    }
                                    else
                                    {
                                        line.SecondCondition.Value = parts[13];
                                    }
                                }

                                if (Int32.Parse(parts[12]) == 3)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Lower Than", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;
                                    line.SecondCondition.Value = parts[13];
                                }

                                if (Int32.Parse(parts[12]) == 4)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Greater Than", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;
                                    line.SecondCondition.Value = parts[13];
                                }

                                if (Int32.Parse(parts[12]) == 5)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Lower Equal", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;
                                    line.SecondCondition.Value = parts[13];
                                }

                                if (Int32.Parse(parts[12]) == 6)
                                {
                                    line.SecondCondition.CommandType = new CommandType("Greater Equal", Int32.Parse(parts[11]), Int32.Parse(parts[12]));
                                    line.SecondCondition.HasValue = false;
                                    line.SecondCondition.Value = parts[13];
                                }
                            }
                        }
                    }

                    //
                    //CONDITION 3
                    //
                    if (parts[14] != "")
                    {
                        // ThirdCondition is created only when logic operator 2 (field 14) is set.
                        // The argument and command blocks below, which are not nested under this
                        // check, write into it. Logic2 uses the same 30/31/32 codes as Logic1.
                        line.ThirdCondition = new SequenceParameter("0");
                        // LOGIC OPERATOR 2
                        if (Int32.Parse(parts[14]) == 20)
                        {
                            if (Int32.Parse(parts[15]) == 30)
                            {
                                line.Logic2 = new CommandType("Or", Int32.Parse(parts[14]), Int32.Parse(parts[15]), false);
                            }
                            if (Int32.Parse(parts[15]) == 31)
                            {
                                line.Logic2 = new CommandType("And", Int32.Parse(parts[14]), Int32.Parse(parts[15]), false);
                            }
                            if (Int32.Parse(parts[15]) == 32)
                            {
                                line.Logic2 = new CommandType("Xor", Int32.Parse(parts[14]), Int32.Parse(parts[15]), false);
                            }
                        }
                    }

                    // Fields 16 and 17 hold the third condition's argument type and index.
                    if(parts[16] != "")
                    {
                        // INPUT
                        if (Int32.Parse(parts[16]) == 2)
                        {
                            project.ResourceTable.GetArgumentList("Input", out ResourceType input);

                            foreach (var argument in input.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        //OUTPUT
                        if (Int32.Parse(parts[16]) == 3)
                        {
                            project.ResourceTable.GetArgumentList("Output", out ResourceType output);

                            foreach (var argument in output.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // FLAG
                        if (Int32.Parse(parts[16]) == 4)
                        {
                            project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

                            foreach (var argument in flag.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // INTEGER
                        if (Int32.Parse(parts[16]) == 5)
                        {
                            project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

                            foreach (var argument in integer.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // REAL
                        if (Int32.Parse(parts[16]) == 6)
                        {
                            project.ResourceTable.GetArgumentList("Real", out ResourceType real);

                            foreach (var argument in real.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // TIMER
                        if (Int32.Parse(parts[16]) == 7)
                        {
                            project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

                            foreach (var argument in timer.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // POSITION
                        if (Int32.Parse(parts[16]) == 8)
                        {
                            project.ResourceTable.GetArgumentList("Position", out ResourceType position);

                            foreach (var argument in position.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }

                        // CNC
                        if (Int32.Parse(parts[16]) == 9)
                        {
                            project.ResourceTable.GetArgumentList("Cnc", out ResourceType cnc);

                            foreach (var argument in cnc.ArgumentList)
                            {
                                if (Int32.Parse(parts[17]) == argument.Index)
                                {
                                    line.ThirdCondition.ArgumentType = argument;
                                }
                            }
                        }
                    }

                    // COMMAND FOR 3RD CONDITION
                    if (parts[18] != "")
                    {
                        // Fields 18 to 20 mirror fields 4 to 6 of the first condition, with field
                        // 16 choosing the boolean mapping.
                        if (Int32.Parse(parts[18]) == 20)
                        {
                            if (Int32.Parse(parts[19]) == 1)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Equal", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;

                                if (Int32.Parse(parts[16]) == 2 || Int32.Parse(parts[16]) == 3 || Int32.Parse(parts[16]) == 4)
                                {
                                    if (parts[20] == "1")
                                    {
                                        line.ThirdCondition.Value = "true";
                                    }
                                    else if (parts[20] == "0")
                                    {
                                        line.ThirdCondition.Value = "false";
                                    }
                                }
                                else
                                {
                                    line.ThirdCondition.Value = parts[20];
                                }
                            }

                            if (Int32.Parse(parts[19]) == 2)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Unequal", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;

                                if (Int32.Parse(parts[16]) == 2 || Int32.Parse(parts[16]) == 3 || Int32.Parse(parts[16]) == 4)
                                {
                                    if (parts[20] == "1")
                                    {
                                        line.ThirdCondition.Value = "true";
                                    }
                                    else if (parts[20] == "0")
                                    {
                                        line.ThirdCondition.Value = "false";
                                    }
                                }
                                else
                                {
                                    line.ThirdCondition.Value = parts[20];
                                }
                            }

                            if (Int32.Parse(parts[19]) == 3)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Lower Than", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;
                                line.ThirdCondition.Value = parts[20];
                            }

                            if (Int32.Parse(parts[19]) == 4)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Greater Than", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;
                                line.ThirdCondition.Value = parts[20];
                            }

                            if (Int32.Parse(parts[19]) == 5)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Lower Equal", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;
                                line.ThirdCondition.Value = parts[20];
                            }

                            if (Int32.Parse(parts[19]) == 6)
                            {
                                line.ThirdCondition.CommandType = new CommandType("Greater Equal", Int32.Parse(parts[18]), Int32.Parse(parts[19]));
                                line.ThirdCondition.HasValue = false;
                                line.ThirdCondition.Value = parts[20];
                            }
                        }
                    }

                    //
                    //OPERATION
                    //
                    if (parts[21] != "")
                    {
                        // Operation group 20: 50 Goto, 51 Call, 52 Exit, 53 Wait Time, 54 Wait
                        // Signal, 55 Move to Position, 57 CNC Programm. Operations carry no value
                        // column, so Value is cleared.
                        if (Int32.Parse(parts[21]) == 20)
                        {
                            // A new Operation replaces the line's previous one only when the group
                            // is 20. The argument block below writes into whichever Operation the
                            // line then holds.
                            line.Operation = new SequenceParameter("0");

                            if (Int32.Parse(parts[22]) == 50)
                            {
                                line.Operation.CommandType = new CommandType("Goto", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 51)
                            {
                                line.Operation.CommandType = new CommandType("Call", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 52)
                            {
                                line.Operation.CommandType = new CommandType("Exit", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 53)
                            {
                                line.Operation.CommandType = new CommandType("Wait Time", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 54)
                            {
                                line.Operation.CommandType = new CommandType("Wait Signal", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 55)
                            {
                                line.Operation.CommandType = new CommandType("Move to Position", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }

                            if (Int32.Parse(parts[22]) == 57)
                            {
                                line.Operation.CommandType = new CommandType("CNC Programm", Int32.Parse(parts[21]), Int32.Parse(parts[22]), false);
                                line.Operation.HasValue = false;
                                line.Operation.Value = "";
                            }
                        }
                    }

                    // OPERATION ARGUMENT
                    if (parts[23] != "")
                    {
                        // Operation argument codes: 2 to 9 are the resource lists, as in the
                        // conditions, 21 is the Program list, and 1 is the sequence's own labels,
                        // restored for every row in the first pass.
                        if (Int32.Parse(parts[23]) == 2)
                        {
                            project.ResourceTable.GetArgumentList("Input", out ResourceType input);

                            foreach (var argument in input.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        //OUTPUT
                        if (Int32.Parse(parts[23]) == 3)
                        {
                            project.ResourceTable.GetArgumentList("Output", out ResourceType output);

                            foreach (var argument in output.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // FLAG
                        if (Int32.Parse(parts[23]) == 4)
                        {
                            project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

                            foreach (var argument in flag.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // INTEGER
                        if (Int32.Parse(parts[23]) == 5)
                        {
                            project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

                            foreach (var argument in integer.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // REAL
                        if (Int32.Parse(parts[23]) == 6)
                        {
                            project.ResourceTable.GetArgumentList("Real", out ResourceType real);

                            foreach (var argument in real.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // TIMER
                        if (Int32.Parse(parts[23]) == 7)
                        {
                            project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

                            foreach (var argument in timer.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // POSITION
                        if (Int32.Parse(parts[23]) == 8)
                        {
                            project.ResourceTable.GetArgumentList("Position", out ResourceType position);

                            foreach (var argument in position.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        // CNC
                        if (Int32.Parse(parts[23]) == 9)
                        {
                            project.ResourceTable.GetArgumentList("Cnc", out ResourceType cnc);

                            foreach (var argument in cnc.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        //PROGRAM
                        if (Int32.Parse(parts[23]) == 21)
                        {
                            project.ResourceTable.GetArgumentList("Program", out ResourceType prog);

                            foreach (var argument in prog.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }

                        //LABEL
                        if (Int32.Parse(parts[23]) == 1)
                        {

                            // Labels are searched in this sequence only, so an index here refers
                            // to a label of the same sequence.
                            foreach (var argument in sequence.Labels.ArgumentList)
                            {
                                if (Int32.Parse(parts[24]) == argument.Index)
                                {
                                    line.Operation.ArgumentType = argument;
                                }
                            }
                        }
                    }

                    //
                    // AFTER OPERATION
                    //
                    if (parts[29] != "")
                    {
                        // After-operation commands use group 20 with 20 Increment, 21 Decrement
                        // and 22 Let. Value starts empty, and the argument block below may fill
                        // it.
                        if (Int32.Parse(parts[29]) == 20)
                        {
                            line.AfterOperation = new SequenceParameter("0");

                            if (Int32.Parse(parts[30]) == 20)
                            {
                                line.AfterOperation.CommandType = new CommandType("Increment", Int32.Parse(parts[29]), Int32.Parse(parts[30]), false);
                                line.AfterOperation.HasValue = false;
                                line.AfterOperation.Value = "";
                            }

                            if (Int32.Parse(parts[30]) == 21)
                            {
                                line.AfterOperation.CommandType = new CommandType("Decrement", Int32.Parse(parts[29]), Int32.Parse(parts[30]), false);
                                line.AfterOperation.HasValue = false;
                                line.AfterOperation.Value = "";
                            }

                            if (Int32.Parse(parts[30]) == 22)
                            {
                                line.AfterOperation.CommandType = new CommandType("Let", Int32.Parse(parts[29]), Int32.Parse(parts[30]), false);
                                line.AfterOperation.HasValue = false;
                                line.AfterOperation.Value = "";
                            }
                        }
                    }

                    // Fields 31 and 32 name the after-operation's argument and field 33 its value.
                    // Codes 2 to 7 are resolved here. For inputs, outputs and flags a 1 or 0
                    // becomes "true" or "false" and other text leaves Value as set above;
                    // integers, reals and timers copy the text.
                    if (parts[31] != "")
                    {
                        // INPUT
                        if (Int32.Parse(parts[31]) == 2)
                        {
                            project.ResourceTable.GetArgumentList("Input", out ResourceType input);

                            foreach (var argument in input.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;

                                    if (parts[33] == "1")
                                    {
                                        line.AfterOperation.Value = "true";
                                    }
                                    else if (parts[33] == "0")
                                    {
                                        line.AfterOperation.Value = "false";
                                    }
                                }
                            }
                        }

                        //OUTPUT
                        if (Int32.Parse(parts[31]) == 3)
                        {
                            project.ResourceTable.GetArgumentList("Output", out ResourceType output);

                            foreach (var argument in output.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;

                                    if (parts[33] == "1")
                                    {
                                        line.AfterOperation.Value = "true";
                                    }
                                    else if (parts[33] == "0")
                                    {
                                        line.AfterOperation.Value = "false";
                                    }
                                }
                            }
                        }

                        // FLAG
                        if (Int32.Parse(parts[31]) == 4)
                        {
                            project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

                            foreach (var argument in flag.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;

                                    if (parts[33] == "1")
                                    {
                                        line.AfterOperation.Value = "true";
                                    }
                                    else if (parts[33] == "0")
                                    {
                                        line.AfterOperation.Value = "false";
                                    }
                                }
                            }
                        }

                        // INTEGER
                        if (Int32.Parse(parts[31]) == 5)
                        {
                            project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

                            foreach (var argument in integer.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;                            
                                    line.AfterOperation.Value = parts[33];
                                }
                            }
                        }

                        // REAL
                        if (Int32.Parse(parts[31]) == 6)
                        {
                            project.ResourceTable.GetArgumentList("Real", out ResourceType real);

                            foreach (var argument in real.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;                            
                                    line.AfterOperation.Value = parts[33];
                                }
                            }
                        }

                        // TIMER
                        if (Int32.Parse(parts[31]) == 7)
                        {
                            project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

                            foreach (var argument in timer.ArgumentList)
                            {
                                if (Int32.Parse(parts[32]) == argument.Index)
                                {
                                    line.AfterOperation.ArgumentType = argument;                            
                                    line.AfterOperation.Value = parts[33];
                                }
                            }
                        }
                    }
                    lineN++;
                }

                seqNr++;
            }

            archive.Dispose();

            // The project and its sequences are marked as saved only after every sequence has
            // been read.
            project.SaveLocation = projectPath;
            project.ProjectSaved();

            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Builds one category's resource CSV: a 15-column header (Index, SubIndex, twelve
        /// reserved, Name), then one row per index from 1 to MaxIndex. Each row holds the
        /// category's Id, the index, twelve empty fields and a generated name. Rows come from
        /// MaxIndex alone, not from the arguments in the list, so each name is the type plus the
        /// index, e.g. "Timer 4". Lines end with Environment.NewLine.
        /// </summary>
        private static FileManagementErrors ComposeResourceCsvFile(Project project, string type, out string data)
        {
            data = "";

            ResourceType seqs;

            project.ResourceTable.GetArgumentList(type, out seqs);

            data += "Index" + Separator + "SubIndex" + Separator + "reserved" + Separator + "reserved" + Separator + "reserved" + 
                Separator + "reserved" + Separator + "reserved" + Separator + "reserved" + Separator + "reserved" + Separator + "reserved" +
                Separator + "reserved" + Separator + "reserved" + Separator + "reserved" + Separator + "reserved" + 
                Separator + "Name" + Environment.NewLine.ToString();

            // MaxIndex 0 or less writes the header only; ParseResourceCsvFile reads that back as a
            // count of 0 and a first number of 0.
            for (int i = 1; i <= seqs.MaxIndex; i++)
            {
                data = data + seqs.Id + Separator + i + Separator + Separator + Separator + Separator +
                    Separator + Separator + Separator + Separator + Separator +
                    Separator + Separator + Separator + Separator + type + " " + i + Environment.NewLine.ToString();
            }

            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Builds VARIABLE.CSV: the offset row first, then Input, Output, Flag, Integer, Real,
        /// Timer, Position, Pallete and Cnc arguments in list order. Each argument gets one row,
        /// except pallets, which get one row per grid cell. Every row has 13 fields with the name
        /// in field 12, the layout ParseVariableCsvFile reads. Field 0 is the argument's Id, which
        /// must equal the type code the parser matches (2 to 9, 11) for the row to be read back.
        /// Numbers use the invariant culture, and a blank line ends the text.
        /// </summary>
        private static FileManagementErrors ComposeVariableCsvFile(Project project, out string data)
        {
            data = "";

            ResourceType seqs;

            // OFFSETS
            project.CoordinateTable.GetArguments("Offset", out CoordinateType offs);

            // The offset is written with fixed code 10, index 1 and name "Offset 1", with X, Y and
            // Z in fields 2 to 4.
            data = data + "10" + Separator + "1" + Separator + offs.X.ToString(CultureInfo.InvariantCulture)
                + Separator + offs.Y.ToString(CultureInfo.InvariantCulture) + Separator + offs.Z.ToString(CultureInfo.InvariantCulture)
                + Separator + Separator + Separator + Separator + Separator + Separator
                + Separator + Separator + "Offset 1" + Environment.NewLine.ToString();

            // INPUT
            project.ResourceTable.GetArgumentList("Input", out seqs);           

            foreach (var seq in seqs.ArgumentList)
            {
                // Inputs are written with index and name only; fields 2 to 11 stay empty.
                data = data + seq.Id + Separator + seq.Index + Separator + Separator + Separator + Separator + Separator + 
                    Separator + Separator + Separator + Separator + Separator + Separator
                    + seq.Name + Environment.NewLine.ToString();
            }

            // OUTPUT
            project.ResourceTable.GetArgumentList("Output", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                // true is written as 1 and anything else as 0; ParseVariableCsvFile maps them
                // back.
                int seqIsTrue = 0;

                if((seq as Output).Value == true)
                {
                    seqIsTrue = 1;
                }
                else if ((seq as Output).Value == false)
                {
                    seqIsTrue = 0;
                }

                data = data + seq.Id + Separator + seq.Index + Separator + seqIsTrue + Separator + Separator + Separator + Separator + Separator + 
                    Separator + Separator + Separator + Separator + Separator
                    + seq.Name + Environment.NewLine.ToString();
            }

            // FLAG
            project.ResourceTable.GetArgumentList("Flag", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                int seqIsTrue = 0;

                if ((seq as Flag).Value == true)
                {
                    seqIsTrue = 1;
                }
                else if ((seq as Flag).Value == false)
                {
                    seqIsTrue = 0;
                }

                data = data + seq.Id + Separator + seq.Index + Separator + seqIsTrue + Separator + Separator + Separator + Separator + Separator + 
                    Separator + Separator + Separator + Separator + Separator
                    + seq.Name + Environment.NewLine.ToString();
            }

            // INTEGER
            project.ResourceTable.GetArgumentList("Integer", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                data = data + seq.Id + Separator + seq.Index + Separator + (seq as Integer).Value.ToString(CultureInfo.InvariantCulture)
                    + Separator + Separator + Separator + Separator + Separator + Separator + Separator + Separator 
                    + Separator + Separator + seq.Name + Environment.NewLine.ToString();
            }

            // REAL
            project.ResourceTable.GetArgumentList("Real", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                // Values use the invariant culture, which the parsers also use, so the same number
                // reads back on any machine; e.g. 1.5 is written "1.5" and never "1,5".
                data = data + seq.Id + Separator + seq.Index + Separator + (seq as Real).Value.ToString(CultureInfo.InvariantCulture)
                    + Separator + Separator + Separator + Separator + Separator + Separator + Separator + Separator
                    + Separator + Separator + seq.Name + Environment.NewLine.ToString();
            }

            // TIMER
            project.ResourceTable.GetArgumentList("Timer", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                data = data + seq.Id + Separator + seq.Index + Separator + (seq as Timer).Value.ToString(CultureInfo.InvariantCulture)
                    + Separator + Separator + Separator + Separator + Separator + Separator + Separator + Separator
                    + Separator + Separator + seq.Name + Environment.NewLine.ToString();
            }

            // POSITION
            project.ResourceTable.GetArgumentList("Position", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                // Position fields 2 to 7 are X, Y, Z, Vel, Acc and Dec, the order
                // ParseVariableCsvFile reads them.
                data = data + seq.Id + Separator + seq.Index + Separator + (seq as Position).X.ToString(CultureInfo.InvariantCulture)
                    + Separator + (seq as Position).Y.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Position).Z.ToString(CultureInfo.InvariantCulture)
                    + Separator + (seq as Position).Vel.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Position).Acc.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Position).Dec.ToString(CultureInfo.InvariantCulture)
                    + Separator + Separator + Separator + Separator + Separator
                    + seq.Name + Environment.NewLine.ToString();
            }

            // PALLETE
            project.ResourceTable.GetArgumentList("Pallete", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                // Expands the pallet into a Row by Column grid: x steps by DeltaX per row, while y
                // restarts at Y and steps by DeltaY per column. Example: X 10, Y 20, DeltaX 5,
                // DeltaY 2 with two rows and three columns gives (10, 20), (10, 22), (10, 24),
                // (15, 20), (15, 22), (15, 24). ParseVariableCsvFile recovers DeltaX from cell (2,
                // 1) and DeltaY from cell (1, 2).
                double x = (seq as Pallete).X;
                double y = (seq as Pallete).Y;

                for (int i = 1; i <= (seq as Pallete).Row; i++)
                {
                    // y restarts on each row, so every row's first column starts at the pallet's
                    // Y.
                    y = (seq as Pallete).Y;

                    for (int j = 1; j <= (seq as Pallete).Column; j++)
                    {
                        data = data + seq.Id + Separator + seq.Index + Separator + i + Separator + j + Separator + 
                            x.ToString(CultureInfo.InvariantCulture)+ Separator + y.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Pallete).Z.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Pallete).Vel.ToString(CultureInfo.InvariantCulture)
                            + Separator + (seq as Pallete).Acc.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Pallete).Dec.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Pallete).ZClearance.ToString(CultureInfo.InvariantCulture) + Separator + (seq as Pallete).R.ToString(CultureInfo.InvariantCulture) + Separator
                            + seq.Name + Environment.NewLine.ToString();

                        y = y + (seq as Pallete).DeltaY;

                    }
                    x = x + (seq as Pallete).DeltaX;
                }
            }

            // CNC
            project.ResourceTable.GetArgumentList("Cnc", out seqs);

            foreach (var seq in seqs.ArgumentList)
            {
                // The current Path is written in field 2, but reading turns it into "Cnc_" plus
                // the index, and SaveProject's pre-read uses only fields 0 and 1 of these rows.
                data = data + seq.Id + Separator + seq.Index + Separator + (seq as Cnc).Path + Separator + Separator + Separator
                + Separator + Separator + Separator + Separator + Separator + Separator
                + Separator + seq.Name + Environment.NewLine.ToString();
            }
            
            // Adds one empty line at the end, which ParseVariableCsvFile skips because its first
            // field matches no type code.
            data += Environment.NewLine.ToString();

            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Builds one sequence's PRG file: one row per line, in enumeration order, in the column
        /// layout ParseProgramCsvFile documents. Each part writes a fixed number of fields whether
        /// set or not, so columns keep their positions: a missing condition or after-operation
        /// gives five empty fields and a missing logic operator two. Values "true" and "false" are
        /// stored as 1 and 0, and a value whose ValueIsOk is false as an empty field. The label
        /// name, and on the first row the sequence name, close the row behind a "// " prefix.
        /// </summary>
        private static FileManagementErrors ComposeProgramCsvFile(string subSeqName, IEnumerable<SequenceLine> SequenceLines, out string data)
        {
            data = "";

            // Row counter; only row 0 carries the sequence name.
            int lN = 0;

            // SequenceLine
            foreach (SequenceLine line in SequenceLines)
            {
                // LABEL
                if (line.Tag != null)
                {
                    // The label column pair is the tag's Id and Index, or two empty fields for a
                    // line without a label; ParseProgramCsvFile treats a non-empty field 0 as a
                    // label.
                    data = data + line.Tag.Id + Separator + line.Tag.Index + Separator;
                }
                else
                {
                    data = data + Separator + Separator;
                }

                //
                //CONDITION 1
                //
                if (line.FirstCondition != null)
                {
                    //ARGUMENT 1
                    if (line.FirstCondition.ArgumentType != null)
                    {
                        // The argument is written as its type Id and Index; the parser resolves it
                        // by matching the Id to a type code and then the Index within that list.
                        data = data + line.FirstCondition.ArgumentType.Id + Separator + line.FirstCondition.ArgumentType.Index + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // COMMAND 1
                    if (line.FirstCondition.CommandType != null)
                    {
                        // The command is written as Index (group) and SubIndex; e.g.
                        // ParseProgramCsvFile decodes 20 and 1 as Equal.
                        data = data + line.FirstCondition.CommandType.Index + Separator + line.FirstCondition.CommandType.SubIndex + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // VALUE 1
                    if (line.FirstCondition.ValueIsOk)
                    {
                        // Exactly "true" or "false" becomes 1 or 0. Any other text is written as
                        // it stands, so a value containing ';' would shift the columns that follow
                        // it.
                        if(line.FirstCondition.Value == "true")
                        {
                            data = data + 1 + Separator;
                        }
                        else if(line.FirstCondition.Value == "false")
                        {
                            data = data + 0 + Separator;
                        }
                        else
                        {
                            data = data + line.FirstCondition.Value.ToString(CultureInfo.InvariantCulture) + Separator;
                        }                          
                    }
                    else
                    {
                        data = data + Separator;
                    }
                }
                else
                {
                    // Five empty fields stand for the missing argument, command and value.
                    data = data + Separator + Separator + Separator + Separator + Separator;
                }

                //
                //CONDITION 2
                //

                // LOGIC 1
                if (line.Logic1 != null)
                {
                    // Logic operators are written whether or not the matching condition exists;
                    // the parser reads the second condition only when this pair is present.
                    data = data + line.Logic1.Index + Separator + line.Logic1.SubIndex + Separator;
                }
                else
                {
                    data = data + Separator + Separator;
                }

                // ARGUMENT 2
                if (line.SecondCondition != null)
                {
                    if (line.SecondCondition.ArgumentType != null)
                    {
                        data = data + line.SecondCondition.ArgumentType.Id + Separator + line.SecondCondition.ArgumentType.Index + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // COMMAND 2
                    if (line.SecondCondition.CommandType != null)
                    {
                        data = data + line.SecondCondition.CommandType.Index + Separator + line.SecondCondition.CommandType.SubIndex + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // VALUE 2
                    if (line.SecondCondition.ValueIsOk)
                    {
                        if (line.SecondCondition.Value == "true")
                        {
                            data = data + 1 + Separator;
                        }
                        else if (line.SecondCondition.Value == "false")
                        {
                            data = data + 0 + Separator;
                        }
                        else
                        {
                            data = data + line.SecondCondition.Value.ToString(CultureInfo.InvariantCulture) + Separator;
                        }
                    }
                    else
                    {
                        data = data + Separator;
                    }
                }
                else
                {
                    data = data + Separator + Separator + Separator + Separator + Separator;
                }

                //
                //CONDITION 3
                //

                // LOGIC 2
                if(line.Logic2 != null)
                {
                    data = data + line.Logic2.Index + Separator + line.Logic2.SubIndex + Separator;
                }
                else
                {
                    data = data + Separator + Separator;
                }

                //ARGUMENT 3
                if (line.ThirdCondition != null)
                {
                    if (line.ThirdCondition.ArgumentType != null)
                    {
                        data = data + line.ThirdCondition.ArgumentType.Id + Separator + line.ThirdCondition.ArgumentType.Index + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // COMMAND 3
                    if (line.ThirdCondition.CommandType != null)
                    {
                        data = data + line.ThirdCondition.CommandType.Index + Separator + line.ThirdCondition.CommandType.SubIndex + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // VALUE 3
                    if (line.ThirdCondition.ValueIsOk)
                    {
                        if (line.ThirdCondition.Value == "true")
                        {
                            data = data + 1 + Separator;
                        }
                        else if (line.ThirdCondition.Value == "false")
                        {
                            data = data + 0 + Separator;
                        }
                        else
                        {
                            data = data + line.ThirdCondition.Value.ToString(CultureInfo.InvariantCulture) + Separator;
                        }
                    }
                    else
                    {
                        data = data + Separator;
                    }
                }
                else
                {
                    data = data + Separator + Separator + Separator + Separator + Separator;
                }

                //
                //OPERATION
                //
                if (line.Operation != null)
                {
                    // OPERATION COMMAND
                    if (line.Operation.CommandType != null)
                    {
                        data = data + line.Operation.CommandType.Index + Separator + line.Operation.CommandType.SubIndex + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // OPERATION ARGUMENT
                    if (line.Operation.ArgumentType != null)
                    {
                        // The parser resolves an operation argument only if its Id is 2 to 9, 21
                        // for a program or 1 for a label.
                        data = data + line.Operation.ArgumentType.Id + Separator + line.Operation.ArgumentType.Index + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }
                }
                else
                {
                    // Four empty fields when there is no operation: command and argument.
                    data = data + Separator + Separator + Separator + Separator;
                }

                // ROW, ROW NO, COLUMN, COLUMN NO in fields 25 to 28; operations have no value
                // column.
                data = data + line._row + Separator + line._rowNo + Separator + line._column + Separator + line._columnNo + Separator;

                //
                // AFTER OPERATION
                //
                if (line.AfterOperation != null)
                {
                    // AFTER OPERATION COMMAND
                    if (line.AfterOperation.CommandType != null)
                    {
                        // After-operation command pair; ParseProgramCsvFile accepts group 20 with
                        // sub-codes 20, 21 and 22.
                        data = data + line.AfterOperation.CommandType.Index + Separator + line.AfterOperation.CommandType.SubIndex + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // AFTER OPERATION ARGUMENT
                    if (line.AfterOperation.ArgumentType != null)
                    {
                        data = data + line.AfterOperation.ArgumentType.Id + Separator + line.AfterOperation.ArgumentType.Index + Separator;
                    }
                    else
                    {
                        data = data + Separator + Separator;
                    }

                    // AFTER OPERATION VALUE
                    if (line.AfterOperation.ValueIsOk)
                    {
                        // Same 1/0 mapping as the conditions; the parser turns 1/0 back into
                        // true/false only for input, output and flag arguments.
                        if (line.AfterOperation.Value == "true")
                        {
                            data = data + 1 + Separator;
                        }
                        else if (line.AfterOperation.Value == "false")
                        {
                            data = data + 0 + Separator;
                        }
                        else
                        {
                            data = data + line.AfterOperation.Value.ToString(CultureInfo.InvariantCulture) + Separator;
                        }
                    }
                    else
                    {
                        data = data + Separator;
                    }
                }
                else
                {
                    data = data + Separator + Separator + Separator + Separator + Separator;
                }

                // LABEL
                if (line.Tag != null)
                {
                    // The first row gets an extra field 35 with the sequence name; other rows end
                    // after field 34, which is empty when the line has no label. Example: a
                    // labelled first row ends "// Start;// Main", while an unlabelled later row
                    // ends with the separator after field 33.
                    if (lN == 0)
                    {
                        data = data + "// " + line.Tag.Name + Separator + "// " + subSeqName + Environment.NewLine.ToString();
                    }
                    else
                    {
                        data = data + "// " + line.Tag.Name + Environment.NewLine.ToString();
                    }
                }
                else
                {
                    if (lN == 0)
                    {
                        data = data + Separator + "// " + subSeqName + Environment.NewLine.ToString();
                    }
                    else
                    {
                        data = data + Environment.NewLine.ToString();
                    }
                }

                lN = lN + 1;
            }           

            return FileManagementErrors.Ok;
        }
        /// <summary>
        /// Returns the first problem found, checking in this order: the Offset coordinate; then
        /// Position, Input, Output, Flag, Integer, Real, Timer and Cnc arguments; then every line
        /// of every sequence. Each group has its own error code, and Ok means nothing checked was
        /// flagged.
        /// </summary>
        private static FileManagementErrors CheckProjectHasErrrors(Project project)
        {
            project.CoordinateTable.GetArguments("Offset", out CoordinateType offset);
            // HasErrorHint on the offset coordinate stops the save before any argument list is
            // examined.
            if (offset.HasErrorHint)
            {
                return FileManagementErrors.OffsetPositionError;
            }

            // POSITION
            project.ResourceTable.GetArgumentList("Position", out ResourceType pos);

            foreach (var position in pos.ArgumentList)
            {
                if (position.HasErrorHint)
                {
                    return FileManagementErrors.ArgPositionError;
                }
            }

            // INPUT
            project.ResourceTable.GetArgumentList("Input", out ResourceType input);

            foreach (var inp in input.ArgumentList)
            {
                if (inp.HasErrorHint)
                {
                    return FileManagementErrors.InputError;
                }
            }

            // OUTPUT
            project.ResourceTable.GetArgumentList("Output", out ResourceType output);

            foreach (var outp in output.ArgumentList)
            {
                if (outp.HasErrorHint)
                {
                    return FileManagementErrors.OutputError;
                }
            }

            // FLAG
            project.ResourceTable.GetArgumentList("Flag", out ResourceType flag);

            foreach (var fl in flag.ArgumentList)
            {
                if (fl.HasErrorHint)
                {
                    return FileManagementErrors.FlagError;
                }
            }

            // INTEGER
            project.ResourceTable.GetArgumentList("Integer", out ResourceType integer);

            foreach (var inte in integer.ArgumentList)
            {
                if (inte.HasErrorHint)
                {
                    return FileManagementErrors.IntError;
                }
            }

            // REAL
            project.ResourceTable.GetArgumentList("Real", out ResourceType real);

            foreach (var re in real.ArgumentList)
            {
                if (re.HasErrorHint)
                {
                    return FileManagementErrors.RealError;
                }
            }

            // TIMER
            project.ResourceTable.GetArgumentList("Timer", out ResourceType timer);

            foreach (var ti in timer.ArgumentList)
            {
                if (ti.HasErrorHint)
                {
                    return FileManagementErrors.TimerError;
                }
            }

            // CNC
            project.ResourceTable.GetArgumentList("Cnc", out ResourceType cnc);

            // The foreach casts each item to Cnc, so an item of another type throws
            // InvalidCastException instead of being skipped. A null Path is rejected because
            // SaveProject reads every Path to write its Cnc_N.cnc entry.
            foreach (Cnc cn in cnc.ArgumentList)
            {
                if (cn.HasErrorHint)
                {
                    return FileManagementErrors.CncError;
                }

                if (cn.Path == null)
                {
                    return FileManagementErrors.CncError;
                }
            }

            // Sequence lines are checked last, so any argument error is reported ahead of a line
            // error.
            foreach (Sequence seq in project.Sequences)
            {
                foreach (SequenceLine seqLine in seq.SequenceLines)
                {
                    if (seqLine.HasErrorHint)
                    {
                        return FileManagementErrors.PrgError;
                    }
                }
            }

            return FileManagementErrors.Ok;
        }
    }
}
