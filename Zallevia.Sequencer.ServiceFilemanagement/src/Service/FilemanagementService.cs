/*
 * Builds sequencer projects and moves their .fcz files between local disk and a fixed FTP app
 * directory on a PLC. CreateProject assembles every new or opened project from four parts: a
 * command table built in code, a resource table loaded through MetaFileConverter from a local path
 * or from the PLC at an IP, and fixed physical-address and hardware-limit tables. OpenFile fills
 * such a project from its file, and SaveFile and DeleteFile hand off to MetaFileConverter.
 * GetPlcProjectList chains DownloadFileToPc and OpenFile through a temp folder. The class has no
 * fields, so calls share no state apart from files on disk and on the PLC.
 */
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using System;
using System.Collections.Generic;
using Zallevia.Windows.OpenSave;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.Entities.Logic.Enums;
using System.IO;
using Zallevia.Windows.Ftp;

namespace Zallevia.Sequencer.ServiceFilemanagement.Service
{
    public class FilemanagementService : IFilemanagementService
    {
        #region Constructor
        /// <summary>
        /// Takes no dependencies, so the Unity registration in FilemanagementModule can build the
        /// single shared instance with this constructor.
        /// </summary>
        public FilemanagementService()
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// resourcePath goes to CreateProject with an empty ip and local set to true, so
        /// LoadResourceTable is asked for the resource table at that path. If that load fails,
        /// Error is returned and project is null. No SaveFile call happens here.
        /// </summary>
        public FileManagementErrors CreateNewFileLocal(string resourcePath, string projectName, out Project project)
        {
            return CreateProject(resourcePath, "", true, projectName, out project);
        }
        public FileManagementErrors CreateNewFileFtp(string ip, string projectName, out Project project)
        {
            return CreateProject("", ip, false, projectName, out project);
        }
        /// <summary>
        /// projects is assigned before the FTP call, so it is never null. On failure it is empty
        /// and Error is returned. On success it holds the project of the .fcz in the PLC's app
        /// path, or nothing when there is none.
        /// </summary>
        public FileManagementErrors GetPlcProjectList(string ip, out List<Project> projects)
        {
            projects = new List<Project>();
            string AppPath;
            // Any non-Ok code from the FTP lookup is reported as plain Error, whatever its kind,
            // and projects stays the empty list assigned above.
            if (FTP_Manager.GetProjectFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/app/", out AppPath) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;


            // An empty app/ holds no project.
            if (AppPath == "")
                return FileManagementErrors.Ok;

            // The project file is fetched into a new temp folder and opened from there. The project
            // keeps it as its SaveLocation, and saving it (the download) reads its CNC programs
            // from that file, so the folder is deleted when the program ends.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Each call makes its own random folder and adds its own exit handler. Three calls
            // therefore leave three folders on disk until the process ends, and the recursive
            // delete then removes each one with its contents.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(folder, true);
            // The local file name must match the name on the PLC, because DownloadFileToPc takes
            // the remote name from Path.GetFileName of this path. An AppPath of "Line1" gives
            // <temp>\<random>\Line1.fcz locally and /ffx/codesys/prj/sequencer/app/Line1.fcz
            // remotely. OpenFile then names the project "Line1" from the same file name.
            string path = Path.Combine(folder, AppPath + ".fcz");
            Project project;
            // The || stops at the first failure, so OpenFile runs only on a file that was
            // downloaded. On either failure the temp folder stays until exit and projects remains
            // empty.
            if (DownloadFileToPc(ip, path) != FileManagementErrors.Ok || OpenFile(path, out project) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            // At most one project is ever added, since the lookup above returns a single AppPath.
            projects.Add(project);
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// On success the project is marked saved. On failure the method returns the converter's
        /// own error code, not a plain Error; an existing file without overwriteFlag gives Error.
        /// </summary>
        public FileManagementErrors SaveFile(string path, Project project, bool overwriteFlag = true)
        {
            // With overwriteFlag false, this check runs before MetaFileConverter is called. An
            // existing file is therefore left untouched, and ProjectSaved is not called.
            if (!overwriteFlag && File.Exists(path)) return FileManagementErrors.Error;
            FileManagementErrors error = MetaFileConverter.SaveProject(path, project);
            // A failed write deletes whatever it left at path. A save refused for an invalid field
            // returns before any file is touched, so the saved file stays.
            if (error != FileManagementErrors.Ok)
            {
                if (error == FileManagementErrors.Error && File.Exists(path))
                {
                    File.Delete(path);
                }
                return error;
            }

            project.ProjectSaved();
            return FileManagementErrors.Ok;
        }
        public FileManagementErrors DeleteFile(string path)
        {
            // Unlike SaveFile, this collapses every non-Ok code from DeleteProject into Error, so
            // callers cannot tell failure kinds apart here.
            if (MetaFileConverter.DeleteProject(path) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;
         
            return FileManagementErrors.Ok;
        }
        public FileManagementErrors UploadFileToPlc(string ip, Project project, string uploadName = null)
        {
            // The delete on the app directory must return Ok before any upload is tried. If the
            // upload then fails, nothing restores what the delete removed.
            if (FTP_Manager.DeleteProjectFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/app/") != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            // uploadName is handed on unchanged, null included; UploadProjectFTP_Server decides
            // the name the file gets on the PLC.
            if (FTP_Manager.UploadProjectFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/app/", project, uploadName) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            return FileManagementErrors.Ok;
        }

        public FileManagementErrors DownloadFileToPc(string ip, string path)
        {
            // The remote file is the app directory plus the file name of the local path, so path
            // both names the PLC file and says where to store it. For example, "C:\work\Line1.fcz"
            // fetches /ffx/codesys/prj/sequencer/app/Line1.fcz into C:\work. Any FTP error becomes
            // Error.
            if (FTP_Manager.GetFileFTP_Server("ftp://" + ip, "root", "<ftp-password>", "/ffx/codesys/prj/sequencer/app/" + Path.GetFileName(path), path) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            return FileManagementErrors.Ok;
        }

        public FileManagementErrors UploadFilesToPlc(string ip, List<Project> project)
        {
            return FileManagementErrors.Ok;
        }
        public FileManagementErrors OpenFile(string path, out Project project)
        {
            // The project is first built by CreateProject with this same file as the resource path
            // and local true, so its resource table is loaded from the file being opened. The name
            // is the file name without extension; for example, "C:\work\Line1.fcz" gives "Line1".
            if(CreateProject(path,"",true, Path.GetFileNameWithoutExtension(path), out project) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            // OpenProject then fills the project built above from the file. If it fails, Error is
            // returned but project still holds that instance, so callers must check the returned
            // code rather than test project for null.
            if (MetaFileConverter.OpenProject(path, project) != FileManagementErrors.Ok)
                return FileManagementErrors.Error;

            return FileManagementErrors.Ok;
        }
        public FileManagementErrors DeleteFileOnPlc(string ip, Project project)
        {
            return FileManagementErrors.Ok;
        }

        public FileManagementErrors DeleteFilesOnPlc(string ip, List<Project> project)
        {
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Builds a project without any file or FTP access. The command table comes from
        /// LoadCommandTable, the resource table is created here with eleven fixed resource types,
        /// and the address and limit tables are the same ones CreateProject adds. Unlike
        /// CreateProject, it has no failure path and adds no "Input n" or "Output n" argument
        /// names.
        /// </summary>
        private Project Test(string projectName)
        {
            CommandTable commandTable = LoadCommandTable();

            #region ResourceTable
            // Each type is stored under the same string it is constructed with. These are the
            // names the command table's argument lists refer to, such as "Cnc", "Position" and
            // "Label".
            ResourceTable resourceTable = new ResourceTable();
            ResourceType input = new ResourceType("Input", 2, 32);
            resourceTable.SetArgument("Input", input);

            ResourceType output = new ResourceType("Output", 3, 32);
            resourceTable.SetArgument("Output", output);

            ResourceType flag = new ResourceType("Flag", 4, 256);
            resourceTable.SetArgument("Flag", flag);

            ResourceType integer = new ResourceType("Integer", 5, 256);
            resourceTable.SetArgument("Integer", integer);

            ResourceType real = new ResourceType("Real", 6, 256);
            resourceTable.SetArgument("Real", real);

            ResourceType timer = new ResourceType("Timer", 7, 32);
            resourceTable.SetArgument("Timer", timer);

            ResourceType position = new ResourceType("Position", 8, 128);
            resourceTable.SetArgument("Position", position);

            ResourceType cnc = new ResourceType("Cnc", 9, 128);
            resourceTable.SetArgument("Cnc", cnc);

            ResourceType command = new ResourceType("Command", 20, 255);
            resourceTable.SetArgument("Command", command);

            ResourceType program = new ResourceType("Program", 21, 16);
            resourceTable.SetArgument("Program", program);

            ResourceType label = new ResourceType("Label", 1, 512);
            resourceTable.SetArgument("Label", label);
            #endregion

            #region PhysicaladdressTable
            ValueResourceTable physAdrsTable = new ValueResourceTable();

            // Inputs are keyed 1 to 22 and outputs below 1 to 12, the same address strings
            // CreateProject binds.
            ValueResourceType inputPhysAdrs = new ValueResourceType("Input", 32);
            inputPhysAdrs.AddValueResource(1, "X2.0");
            inputPhysAdrs.AddValueResource(2, "X2.1");
            inputPhysAdrs.AddValueResource(3, "X2.2");
            inputPhysAdrs.AddValueResource(4, "X2.3");
            inputPhysAdrs.AddValueResource(5, "X2.4");
            inputPhysAdrs.AddValueResource(6, "X2.5");
            inputPhysAdrs.AddValueResource(7, "X2.6");
            inputPhysAdrs.AddValueResource(8, "X2.7");
            inputPhysAdrs.AddValueResource(9, "X3.0");
            inputPhysAdrs.AddValueResource(10, "X3.1");
            inputPhysAdrs.AddValueResource(11, "X3.2");
            inputPhysAdrs.AddValueResource(12, "X3.3");
            inputPhysAdrs.AddValueResource(13, "X3.4");
            inputPhysAdrs.AddValueResource(14, "X3.5");
            inputPhysAdrs.AddValueResource(15, "X17.0.2");
            inputPhysAdrs.AddValueResource(16, "X17.1.2");
            inputPhysAdrs.AddValueResource(17, "X17.2.2");
            inputPhysAdrs.AddValueResource(18, "X17.3.2");
            inputPhysAdrs.AddValueResource(19, "X17.4.2");
            inputPhysAdrs.AddValueResource(20, "X17.5.2");
            inputPhysAdrs.AddValueResource(21, "X17.6.2");
            inputPhysAdrs.AddValueResource(22, "X17.7.2");
            physAdrsTable.SetArgument(inputPhysAdrs);

            ValueResourceType outputPhysAdrs = new ValueResourceType("Output", 32);
            outputPhysAdrs.AddValueResource(1, "X4.0");
            outputPhysAdrs.AddValueResource(2, "X4.1");
            outputPhysAdrs.AddValueResource(3, "X4.2");
            outputPhysAdrs.AddValueResource(4, "X4.3");
            outputPhysAdrs.AddValueResource(5, "X4.4");
            outputPhysAdrs.AddValueResource(6, "X4.5");
            outputPhysAdrs.AddValueResource(7, "X4.6");
            outputPhysAdrs.AddValueResource(8, "X4.7");
            outputPhysAdrs.AddValueResource(9, "X20.0.1");
            outputPhysAdrs.AddValueResource(10, "X20.1.1");
            outputPhysAdrs.AddValueResource(11, "X20.2.1");
            outputPhysAdrs.AddValueResource(12, "X20.3.1");
            physAdrsTable.SetArgument(outputPhysAdrs);
            #endregion

            #region Hardware Limits
            CoordinateTable physHardwareLimitsTable = new CoordinateTable();

            // The limit and offset values match those in CreateProject.
            CoordinateType hardwareLimitArgument = new CoordinateType("HardwareLimits", 400.0, 400.0, 100.0);
            physHardwareLimitsTable.SetArgument(hardwareLimitArgument);

            CoordinateType hardwareOffsetArgument = new CoordinateType("Offset", 0.0, 0.0, 0.0);
            physHardwareLimitsTable.SetArgument(hardwareOffsetArgument);

            #endregion

            // The arguments go in the same order CreateProject uses: name, commands, resources,
            // physical addresses, hardware limits.
            return new Project(projectName, commandTable, resourceTable, physAdrsTable,physHardwareLimitsTable);
        }
        /// <summary>
        /// Builds every project this service returns. Only the resource table depends on the
        /// arguments, through LoadResourceTable with resourcePath, ip and local; the command,
        /// address and limit tables are fixed in code. A failed load gives Error with a null
        /// project. Otherwise the loaded Input and Output types also get numbered argument names,
        /// and the result is Ok.
        /// </summary>
        private FileManagementErrors CreateProject(string resourcePath, string ip, bool local, string projectName, out Project project)
        {
            #region command

            //CommandArgument
            List<string> sourcetypesMove = new List<string> { "Input", "Output", "Flag", "Integer", "Real" };
            List<string> targettypesMove = new List<string> { "Label", "Program", "Timer", "Input", "Output", "Flag" };
            List<string> targettypesLet = new List<string> { "Output", "Flag", "Integer", "Real", "Timer" };

            // Maps each of the four instruction groups to the resource type names its commands may
            // use; the Logic group gets an empty list.
            Dictionary<InstructionTypes, List<string>> commandArgumetTypeList = new Dictionary<InstructionTypes, List<string>>();
            commandArgumetTypeList.Add(InstructionTypes.Compare, sourcetypesMove);
            commandArgumetTypeList.Add(InstructionTypes.Logic,
                    new List<string>());
            commandArgumetTypeList.Add(InstructionTypes.Operation, targettypesMove);
            commandArgumetTypeList.Add(InstructionTypes.AfterOperation, targettypesLet);

            //Conditional
            CommandType conditionalJumpEQ = new CommandType("Equal", 20, 1, true);
            // Every command built in this method has 20 as its second argument and a different
            // third argument (1–6, 20–22, 30–32, 50–55, 57, 58). Only the six compare commands and
            // Let pass true as the fourth.
            CommandType conditionalJumpNEQ = new CommandType("Unequal", 20, 2, true);
            CommandType conditionalJumpLT = new CommandType("Lower Than", 20, 3, true);
            CommandType conditionalJumpGT = new CommandType("Greater Than", 20, 4, true);
            CommandType conditionalJumpLTE = new CommandType("Lower Equal", 20, 5, true);
            CommandType conditionalJumpGTE = new CommandType("Greater Equal", 20, 6, true);
            List<CommandType> conditionalCommandTypeList = new List<CommandType>
            {
                conditionalJumpEQ,
                conditionalJumpNEQ,
                conditionalJumpLT,
                conditionalJumpGT,
                conditionalJumpLTE,
                conditionalJumpGTE
            };

            //Logic
            CommandType logicOr = new CommandType("Or", 20, 30, false);
            // The three logic commands take no resource arguments; their entries in
            // commandArgumentList are empty lists.
            CommandType logicAnd = new CommandType("And", 20, 31, false);
            CommandType logicXor = new CommandType("Xor", 20, 32, false);
            List<CommandType> logicCommandTypeList = new List<CommandType>
            {
                logicOr,
                logicAnd,
                logicXor
            };

            //Execute
            CommandType commandGoto = new CommandType("Goto", 20, 50, false);
            CommandType commandCall = new CommandType("Call", 20, 51, false);
            CommandType commandExit = new CommandType("Exit", 20, 52, false);
            CommandType waitTime = new CommandType("Wait Time", 20, 53, false);
            CommandType waitSignal = new CommandType("Wait Signal", 20, 54, false);
            CommandType moveToPosition = new CommandType("Move to Position", 20, 55, false);
            CommandType cncProgramm = new CommandType("CNC Programm", 20, 57, false);
            CommandType commandUmove = new CommandType("UMove", 20, 58, false);
            List<CommandType> executeCommandTypeList = new List<CommandType>
            {
                commandGoto,
                commandCall,
                commandExit,
                waitTime,
                waitSignal,
                moveToPosition,
                cncProgramm
            };

            //let
            CommandType commandIncrement = new CommandType("Increment", 20, 20, false);
            // Increment and Decrement accept only Integer, while Let accepts any of five types
            // through letCommandArguments.
            CommandType commandDecrement = new CommandType("Decrement", 20, 21, false);
            CommandType commandLet = new CommandType("Let", 20, 22, true);
            List<CommandType> letCommandTypeList = new List<CommandType>
            {
                commandIncrement,
                commandDecrement,
                commandLet
            };


            // Gives each instruction group its commands; CommandTable receives this map together
            // with the group-to-types and command-to-types maps.
            Dictionary<InstructionTypes, List<CommandType>> commandTypeList = new Dictionary<InstructionTypes,
                    List<CommandType>>
                {
                    { InstructionTypes.Compare, conditionalCommandTypeList },
                    { InstructionTypes.Logic, logicCommandTypeList },
                    { InstructionTypes.Operation, executeCommandTypeList },
                    { InstructionTypes.AfterOperation, letCommandTypeList }
                };

            //resources
            List<string> integerAndRealArgument = new List<string> { "Integer", "Real" };
            List<string> labelArgument = new List<string> { "Label" };
            List<string> programArgument = new List<string> { "Program" };
            List<string> timerArgument = new List<string> { "Timer" };
            List<string> positionArgument = new List<string> { "Position" };
            List<string> cNCArgument = new List<string> { "Cnc" };
            List<string> integerArgument = new List<string> { "Integer" };
            List<string> setFlagArgument = new List<string> { "Flag", "Input", "Output" };
            List<string> letCommandArguments = new List<string> { "Integer", "Real", "Timer", "Output", "Flag" };


            // These per-command lists narrow the group lists. Equal and Unequal accept all five
            // Compare types, while the four ordering compares accept only Integer or Real. The
            // list objects are shared: sourcetypesMove is also the Compare group's list, and
            // integerArgument serves both Increment and Decrement. Mutating one entry therefore
            // changes the others.
            Dictionary<CommandType, List<string>> commandArgumentList = new Dictionary<CommandType, List<string>>
            {
                { conditionalJumpEQ, sourcetypesMove },
                { conditionalJumpNEQ, sourcetypesMove },
                { conditionalJumpLT, integerAndRealArgument },
                { conditionalJumpGT, integerAndRealArgument },
                { conditionalJumpLTE, integerAndRealArgument },
                { conditionalJumpGTE, integerAndRealArgument },
                { logicOr, new List<string>{} },
                { logicAnd, new List<string>{} },
                { logicXor, new List<string>{} },
                { commandGoto, labelArgument },
                { commandCall, programArgument },
                { commandExit, new List<string>{} },
                { waitTime, timerArgument },
                { waitSignal, setFlagArgument},
                { moveToPosition, positionArgument },
                { cncProgramm, cNCArgument },
                { commandIncrement, integerArgument },
                { commandDecrement, integerArgument },
                { commandLet, letCommandArguments }
            };


            // The three maps go in this order: group to allowed types, group to commands, command
            // to allowed types.
            CommandTable commandTable = new CommandTable(commandArgumetTypeList, commandTypeList, commandArgumentList);
            #endregion

            #region Resources
            ResourceTable resourceTable;
            // Callers fill only one source. CreateNewFileLocal and OpenFile pass a path with an
            // empty ip and local true; CreateNewFileFtp passes an empty path with the ip and local
            // false.
            if(MetaFileConverter.LoadResourceTable(resourcePath,ip,local, out resourceTable) != FileManagementErrors.Ok)
            {
                // An out parameter must be assigned on every path, so callers receive Error
                // together with a null project.
                project = null;
                return FileManagementErrors.Error;
            }
                

            #endregion

            #region PhysicaladdressTable
            // Binds each input number 1–22 and output number 1–12 to a fixed address string,
            // identical to the tables in Test.
            ValueResourceTable physAdrsTable = new ValueResourceTable();

            ValueResourceType inputPhysAdrs = new ValueResourceType("Input", 32);
            inputPhysAdrs.AddValueResource(1, "X2.0");
            inputPhysAdrs.AddValueResource(2, "X2.1");
            inputPhysAdrs.AddValueResource(3, "X2.2");
            inputPhysAdrs.AddValueResource(4, "X2.3");
            inputPhysAdrs.AddValueResource(5, "X2.4");
            inputPhysAdrs.AddValueResource(6, "X2.5");
            inputPhysAdrs.AddValueResource(7, "X2.6");
            inputPhysAdrs.AddValueResource(8, "X2.7");
            inputPhysAdrs.AddValueResource(9, "X3.0");
            inputPhysAdrs.AddValueResource(10, "X3.1");
            inputPhysAdrs.AddValueResource(11, "X3.2");
            inputPhysAdrs.AddValueResource(12, "X3.3");
            inputPhysAdrs.AddValueResource(13, "X3.4");
            inputPhysAdrs.AddValueResource(14, "X3.5");
            inputPhysAdrs.AddValueResource(15, "X17.0.2");
            inputPhysAdrs.AddValueResource(16, "X17.1.2");
            inputPhysAdrs.AddValueResource(17, "X17.2.2");
            inputPhysAdrs.AddValueResource(18, "X17.3.2");
            inputPhysAdrs.AddValueResource(19, "X17.4.2");
            inputPhysAdrs.AddValueResource(20, "X17.5.2");
            inputPhysAdrs.AddValueResource(21, "X17.6.2");
            inputPhysAdrs.AddValueResource(22, "X17.7.2");
            physAdrsTable.SetArgument(inputPhysAdrs);

            ValueResourceType outputPhysAdrs = new ValueResourceType("Output", 32);
            outputPhysAdrs.AddValueResource(1, "X4.0");
            outputPhysAdrs.AddValueResource(2, "X4.1");
            outputPhysAdrs.AddValueResource(3, "X4.2");
            outputPhysAdrs.AddValueResource(4, "X4.3");
            outputPhysAdrs.AddValueResource(5, "X4.4");
            outputPhysAdrs.AddValueResource(6, "X4.5");
            outputPhysAdrs.AddValueResource(7, "X4.6");
            outputPhysAdrs.AddValueResource(8, "X4.7");
            outputPhysAdrs.AddValueResource(9, "X20.0.1");
            outputPhysAdrs.AddValueResource(10, "X20.1.1");
            outputPhysAdrs.AddValueResource(11, "X20.2.1");
            outputPhysAdrs.AddValueResource(12, "X20.3.1");

            ResourceType inputResource;
            // Fetches the loaded table's "Input" type so that names can be added for the physical
            // inputs.
            resourceTable.GetArgumentList("Input", out inputResource);

            // i runs from 1 to 22, matching the 22 input addresses above, and gives the names
            // "Input 1" to "Input 22". Adding an input address means raising the bound of 23 as
            // well.
            for (int i = 1; i < 23; i++)
            {
                inputResource.AddArgument(i, "Input " + i);
            }

            ResourceType outputResource;
            
            physAdrsTable.SetArgument(outputPhysAdrs);
            resourceTable.GetArgumentList("Output", out outputResource);
            

            // i runs from 1 to 12 for the 12 output addresses, giving "Output 1" to "Output 12";
            // the bound of 13 must follow the address count.
            for (int i = 1; i < 13; i++)
            {
                outputResource.AddArgument(i, "Output " + i);
            }


            #endregion

            #region Hardware Limits
            // The limit and offset values are constants and are not taken from LoadResourceTable.
            CoordinateTable physHardwareLimitsTable = new CoordinateTable();

            CoordinateType hardwareLimitArgument = new CoordinateType("HardwareLimits", 400.0, 400.0, 100.0);
            physHardwareLimitsTable.SetArgument(hardwareLimitArgument);

            CoordinateType hardwareOffsetArgument = new CoordinateType("Offset", 0.0, 0.0, 0.0);
            physHardwareLimitsTable.SetArgument(hardwareOffsetArgument);

            #endregion

            // The project is constructed only after the load succeeded, so an Ok result always
            // comes with a non-null project.
            project = new Project(projectName, commandTable, resourceTable, physAdrsTable,physHardwareLimitsTable);
            return FileManagementErrors.Ok;
        }

        /// <summary>
        /// Builds a new CommandTable with the same groups, commands and argument lists as the
        /// command region of CreateProject. Test uses this method while CreateProject builds its
        /// own copy inline, so a change to the command set must be made in both places to keep
        /// their projects alike.
        /// </summary>
        private CommandTable LoadCommandTable()
        {
            //CommandArgument
            List<string> sourcetypesMove = new List<string> { "Input", "Output", "Flag", "Integer", "Real" };
            List<string> targettypesMove = new List<string> { "Label", "Program", "Timer", "Input", "Output", "Flag" };
            List<string> targettypesLet = new List<string> { "Output", "Flag", "Integer", "Real", "Timer" };

            Dictionary<InstructionTypes, List<string>> commandArgumetTypeList = new Dictionary<InstructionTypes, List<string>>();
            commandArgumetTypeList.Add(InstructionTypes.Compare, sourcetypesMove);
            commandArgumetTypeList.Add(InstructionTypes.Logic,
                    new List<string>());
            commandArgumetTypeList.Add(InstructionTypes.Operation, targettypesMove);
            commandArgumetTypeList.Add(InstructionTypes.AfterOperation, targettypesLet);

            //Conditional
            CommandType conditionalJumpEQ = new CommandType("Equal", 20, 1, true);
            CommandType conditionalJumpNEQ = new CommandType("Unequal", 20, 2, true);
            CommandType conditionalJumpLT = new CommandType("Lower Than", 20, 3, true);
            CommandType conditionalJumpGT = new CommandType("Greater Than", 20, 4, true);
            CommandType conditionalJumpLTE = new CommandType("Lower Equal", 20, 5, true);
            CommandType conditionalJumpGTE = new CommandType("Greater Equal", 20, 6, true);
            List<CommandType> conditionalCommandTypeList = new List<CommandType>
            {
                conditionalJumpEQ,
                conditionalJumpNEQ,
                conditionalJumpLT,
                conditionalJumpGT,
                conditionalJumpLTE,
                conditionalJumpGTE
            };

            //Logic
            CommandType logicOr = new CommandType("Or", 20, 30, false);
            CommandType logicAnd = new CommandType("And", 20, 31, false);
            CommandType logicXor = new CommandType("Xor", 20, 32, false);
            List<CommandType> logicCommandTypeList = new List<CommandType>
            {
                logicOr,
                logicAnd,
                logicXor
            };

            //Execute
            CommandType commandGoto = new CommandType("Goto", 20, 50, false);
            CommandType commandCall = new CommandType("Call", 20, 51, false);
            CommandType commandExit = new CommandType("Exit", 20, 52, false);
            CommandType waitTime = new CommandType("Wait Time", 20, 53, false);
            CommandType waitSignal = new CommandType("Wait Signal", 20, 54, false);
            CommandType moveToPosition = new CommandType("Move to Position", 20, 55, false);
            CommandType cncProgramm = new CommandType("CNC Programm", 20, 57, false);
            CommandType commandUmove = new CommandType("UMove", 20, 58, false);
            List<CommandType> executeCommandTypeList = new List<CommandType>
            {
                commandGoto,
                commandCall,
                commandExit,
                waitTime,
                waitSignal,
                moveToPosition,
                cncProgramm
            };

            //let
            CommandType commandIncrement = new CommandType("Increment", 20, 20, false);
            CommandType commandDecrement = new CommandType("Decrement", 20, 21, false);
            CommandType commandLet = new CommandType("Let", 20, 22, true);
            List<CommandType> letCommandTypeList = new List<CommandType>
            {
                commandIncrement,
                commandDecrement,
                commandLet
            };


            Dictionary<InstructionTypes, List<CommandType>> commandTypeList = new Dictionary<InstructionTypes,
                    List<CommandType>>
                {
                    { InstructionTypes.Compare, conditionalCommandTypeList },
                    { InstructionTypes.Logic, logicCommandTypeList },
                    { InstructionTypes.Operation, executeCommandTypeList },
                    { InstructionTypes.AfterOperation, letCommandTypeList }
                };

            //resources
            List<string> integerAndRealArgument = new List<string> { "Integer", "Real" };
            List<string> labelArgument = new List<string> { "Label" };
            List<string> programArgument = new List<string> { "Program" };
            List<string> timerArgument = new List<string> { "Timer" };
            List<string> positionArgument = new List<string> { "Position" };
            List<string> cNCArgument = new List<string> { "Cnc" };
            List<string> integerArgument = new List<string> { "Integer" };
            List<string> setFlagArgument = new List<string> { "Flag", "Input", "Output" };
            List<string> letCommandArguments = new List<string> { "Integer", "Real", "Timer", "Output", "Flag" };


            Dictionary<CommandType, List<string>> commandArgumentList = new Dictionary<CommandType, List<string>>
            {
                { conditionalJumpEQ, sourcetypesMove },
                { conditionalJumpNEQ, sourcetypesMove },
                { conditionalJumpLT, integerAndRealArgument },
                { conditionalJumpGT, integerAndRealArgument },
                { conditionalJumpLTE, integerAndRealArgument },
                { conditionalJumpGTE, integerAndRealArgument },
                { logicOr, new List<string>{} },
                { logicAnd, new List<string>{} },
                { logicXor, new List<string>{} },
                { commandGoto, labelArgument },
                { commandCall, programArgument },
                { commandExit, new List<string>{} },
                { waitTime, timerArgument },
                { waitSignal, setFlagArgument},
                { moveToPosition, positionArgument },
                { cncProgramm, cNCArgument },
                { commandIncrement, integerArgument },
                { commandDecrement, integerArgument },
                { commandLet, letCommandArguments }
            };

            // Each call returns a separate table, and its lists are shared with no other table
            // built by this class.
            return new CommandTable(commandArgumetTypeList, commandTypeList, commandArgumentList);
        }
        #endregion
    }
}
