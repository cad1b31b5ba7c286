/*
 * Keeps a ProjectList owned by the service and forwards add and delete requests to it. The private
 * Test method builds a complete sample project in memory and adds it through the same list. First
 * it builds a command table from three lookups: instruction type to argument datatype names,
 * instruction type to its CommandType entries, and CommandType to the datatype names it accepts.
 * It then adds a resource table, a value table and a coordinate table. Test reads two TIFF files
 * from a relative Resources folder, so it depends on the process's working directory.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;

namespace Zallevia.Sequencer.ServiceProjects.Service
{
    public class ProjectService : IProjectService
    {
        /// <summary>
        /// Readonly, so the list object set in the constructor lives as long as the service; only
        /// its contents change, through AddProject and DeleteProject.
        /// </summary>
        private readonly ProjectList _projectList;
        public ProjectList ProjectList => _projectList;

        /// <summary>
        /// The service always builds its own new ProjectList here; the list that callers see
        /// through ProjectList is this one.
        /// </summary>
        public ProjectService(ProjectList projectList)
        {
            _projectList = new ProjectList();
        }
        
        /// <summary>
        /// Passes the call straight to ProjectList.AddProject; any checks for duplicates or null
        /// are left to ProjectList.
        /// </summary>
        public void AddProject(Project project)
        {
            _projectList.AddProject(project);
        }
        /// <summary>
        /// Passes the call straight to ProjectList.DeleteProject, so removing an unknown project
        /// behaves however ProjectList defines it.
        /// </summary>
        public void DeleteProject(Project project)
        {
            _projectList.DeleteProject(project);
        }

        private void Test()
        {
            //*Start Command Table definition
            List<string> firstOperatorArguments = new List<string>() { "Input", "Output", "Flag", "Integer", "Real" };
            List<string> resultArguments = new List<string>() { "Label", "Program", "Timer", "Input", "Output", "Flag" };
            List<string> secondOperatorArguments = new List<string>() { "Output", "Flag", "Integer", "Real", "Timer" };
            Dictionary<InstructionTypes, List<string>> instructionDatatypeTable = new Dictionary<InstructionTypes, List<string>>();
            // firstOperatorArguments is the same list object that Equal and Unequal map to in
            // datatypeTable further down, so editing it changes both lookups within this method.
            instructionDatatypeTable.Add(InstructionTypes.Compare, firstOperatorArguments);
            // Logic takes no argument datatypes, so it maps to an empty list rather than being
            // left out.
            instructionDatatypeTable.Add(InstructionTypes.Logic, new List<string>());
            instructionDatatypeTable.Add(InstructionTypes.Operation, resultArguments);
            instructionDatatypeTable.Add(InstructionTypes.AfterOperation, secondOperatorArguments);

            //*command Types
            CommandType commandEqual = new CommandType("Equal", 20, 1, true);
            // Each CommandType gets the same second argument, 20, which matches the number given
            // to the "Command" resource type further down. The third arguments differ across all
            // twenty commands declared in this method.
            CommandType commandUnequal = new CommandType("Unequal", 20, 2, true);
            CommandType commandLower = new CommandType("Lower Than", 20, 3, true);
            CommandType commandGreater = new CommandType("Greater Than", 20, 4, true);
            CommandType commandLowerEqual = new CommandType("Lower Equal", 20, 5, true);
            CommandType commandGreaterEqual = new CommandType("Greater Equal", 20, 6, true);
            // The order of each command list is kept as written, and it can differ from the order
            // of declaration; instructionsCommand, for example, lists commandMovePallete before
            // commandWaitCnc.
            List<CommandType> instructionsCommon = new List<CommandType> { commandEqual, commandUnequal, commandLower, commandGreater, commandLowerEqual, commandGreaterEqual };

            CommandType commandOr = new CommandType("Or", 20, 30, false);
            CommandType commandAnd = new CommandType("And", 20, 31, false);
            CommandType commandXor = new CommandType("Xor", 20, 32, false);
            List<CommandType> instructionsCompare = new List<CommandType> { commandOr, commandAnd, commandXor };

            CommandType commandGoto = new CommandType("Goto", 20, 50, false);
            CommandType commandCall = new CommandType("Call", 20, 51, false);
            CommandType commandExit = new CommandType("Exit", 20, 52, false);
            CommandType commandWaitTime = new CommandType("Wait Time", 20, 53, false);
            CommandType commandWaitSignal = new CommandType("Wait Signal", 20, 54, false);
            CommandType commandWaitPosition = new CommandType("Move to Point", 20, 55, false);
            CommandType commandWaitCnc = new CommandType("CNC Programm", 20, 57, false);
            CommandType commandMovePallete = new CommandType("UMove", 20, 58, false);
            List<CommandType> instructionsCommand = new List<CommandType> { commandGoto, commandCall, commandExit, commandWaitTime, commandWaitSignal, commandWaitPosition, commandMovePallete, commandWaitCnc };

            CommandType commandIncrement = new CommandType("Increment", 20, 20, false);
            CommandType commandDecrement = new CommandType("Decrement", 20, 21, false);
            CommandType commandLet = new CommandType("Let", 20, 22, true);
            List<CommandType> instructionsArithmetic = new List<CommandType> { commandIncrement, commandDecrement, commandLet };

            // Collection-initializer syntax calls Add for each pair, so repeating an
            // InstructionTypes key would throw ArgumentException when this runs.
            Dictionary<InstructionTypes, List<CommandType>> commandTable = new Dictionary<InstructionTypes, List<CommandType>>
            {
                {InstructionTypes.Compare, instructionsCommon},
                {InstructionTypes.Logic, instructionsCompare},
                {InstructionTypes.Operation, instructionsCommand},
                {InstructionTypes.AfterOperation, instructionsArithmetic}
            };

            //*try with datatypes datatypeArguments
            List<string> intRealDatatypeArguments = new List<string>() { "Integer", "Real" };
            // These one-item and few-item lists give the allowed argument datatype names for each
            // command. The names have to match the keys passed to ResourceTable.SetArgument below,
            // such as "Label", "Program" and "Timer", for a lookup by name to succeed.
            List<string> labelDatatypeArguments = new List<string>() { "Label" };
            List<string> programDatatypeArguments = new List<string>() { "Program" };
            List<string> timerDatatypeArguments = new List<string>() { "Timer" };
            List<string> positionDatatypeArguments = new List<string>() { "Position" };
            List<string> offsetDatatypeArguments = new List<string>() { "Offset" };
            List<string> palleteDatatypeArguments = new List<string>() { "Pallete" };
            List<string> cncDatatypeArguments = new List<string>() { "Cnc" };
            List<string> integerDatatypeArguments = new List<string>() { "Integer" };
            List<string> flagInputOutputDatatypeArguments = new List<string>() { "Flag", "Input", "Output" };
            List<string> integerRealTimerOutputFlagDatatypeArguments = new List<string>() { "Integer", "Real", "Timer", "Output", "Flag" };
            // Every one of the twenty CommandType objects above gets exactly one entry. Or, And,
            // Xor and Exit each get their own empty list, so they are present in the table but
            // allow no argument datatype.
            Dictionary<CommandType, List<string>> datatypeTable = new Dictionary<CommandType, List<string>>
            { 
                {commandEqual, firstOperatorArguments},
                {commandUnequal, firstOperatorArguments},
                {commandLower, intRealDatatypeArguments},
                {commandGreater, intRealDatatypeArguments},
                {commandLowerEqual, intRealDatatypeArguments},
                {commandGreaterEqual, intRealDatatypeArguments},
                {commandOr, new List<string>()},
                {commandAnd, new List<string>()},
                {commandXor, new List<string>()},
                {commandGoto, labelDatatypeArguments},
                {commandCall, programDatatypeArguments},
                {commandExit, new List<string>()},
                {commandWaitTime, timerDatatypeArguments},
                {commandWaitSignal, flagInputOutputDatatypeArguments},
                {commandWaitPosition, positionDatatypeArguments},
                {commandWaitCnc, cncDatatypeArguments},
                {commandMovePallete, palleteDatatypeArguments},
                {commandIncrement, integerDatatypeArguments},
                {commandDecrement, integerDatatypeArguments},
                {commandLet, integerRealTimerOutputFlagDatatypeArguments}
            };
            // The three lookups come together in one CommandTable, which is the first table handed
            // to the Project constructor.
            CommandTable workTable = new CommandTable(instructionDatatypeTable, commandTable, datatypeTable);
            ResourceTable resourceTable = new ResourceTable();

            //Argument declaration + value table
            ResourceType InputArgument = new ResourceType("Input", 2, 32);
            // The Input entry is passed to the table before its picture and text lists are filled
            // in the lines that follow.
            resourceTable.SetArgument("Input", InputArgument);
            // Image.FromFile resolves the relative path against the current working directory and
            // throws FileNotFoundException if the file is absent there.
            var imageInput = Image.FromFile(@"Resources\20720u_4.tif");
            var ms = new MemoryStream();
            // The image is encoded again as TIFF into memory, and ToArray copies the encoded bytes
            // out as the picture entry.
            imageInput.Save(ms, ImageFormat.Tiff);
            InputArgument.InformationPictureList.Add(ms.ToArray());
            InputArgument.InformationTextList.Add("Test");

            ResourceType OutputArgument = new ResourceType("Output", 3, 32);
            resourceTable.SetArgument("Output", OutputArgument);
            var imageOutput = Image.FromFile(@"Resources\20786k_3.tif");
            // A new MemoryStream is used so that the Output picture does not include the bytes
            // already written for Input.
            ms = new MemoryStream();
            imageOutput.Save(ms, ImageFormat.Tiff);
            OutputArgument.InformationPictureList.Add(ms.ToArray());

            ResourceType FlagArgument = new ResourceType("Flag", 4, 256);
            resourceTable.SetArgument("Flag", FlagArgument);

            FlagArgument.InformationTextList.Add("Testa");

            ResourceType IntegerArgument = new ResourceType("Integer", 5, 256);
            resourceTable.SetArgument("Integer", IntegerArgument);

            ResourceType RealArgument = new ResourceType("Real", 6, 256);
            resourceTable.SetArgument("Real", RealArgument);

            ResourceType TimerArgument = new ResourceType("Timer", 7, 32);
            resourceTable.SetArgument("Timer", TimerArgument);

            ResourceType OffsetArgument = new ResourceType("Offset", 10, 128);
            resourceTable.SetArgument("Offset", OffsetArgument);

            ResourceType PalleteArgument = new ResourceType("Pallete", 11, 128);
            resourceTable.SetArgument("Pallete", PalleteArgument);

            ResourceType CncArgument = new ResourceType("Cnc", 12, 128);
            resourceTable.SetArgument("Cnc", CncArgument);

            // The number 20 here is the same value that every CommandType above was given as its
            // second argument.
            ResourceType CommandArgument = new ResourceType("Command", 20, 255);
            resourceTable.SetArgument("Command", CommandArgument);

            ResourceType ProgramArgument = new ResourceType("Program", 9, 16);
            resourceTable.SetArgument("Program", ProgramArgument);

            ResourceType LabelArgument = new ResourceType("Label", 1, 512);
            resourceTable.SetArgument("Label", LabelArgument);

            //value table construction
            ValueResourceTable valueResourceTable = new ValueResourceTable();
            // The capacity 32 given here for Input and Output matches the third argument of the
            // Input and Output resource types above. Each gets four entries, keyed 1 to 4.
            ValueResourceType InputValueArgument = new ValueResourceType("Input", 32);
            InputValueArgument.AddValueResource(1, "X2.0");
            InputValueArgument.AddValueResource(2, "X2.1");
            InputValueArgument.AddValueResource(3, "X2.2");
            InputValueArgument.AddValueResource(4, "X2.3");
            // Only Input and Output have value entries; no other resource type gets one.
            valueResourceTable.SetArgument(InputValueArgument);

            ValueResourceType OutputValueArgument = new ValueResourceType("Output", 32);
            OutputValueArgument.AddValueResource(1, "X4.0");
            OutputValueArgument.AddValueResource(2, "X4.1");
            OutputValueArgument.AddValueResource(3, "X4.2");
            OutputValueArgument.AddValueResource(4, "X4.3");
            valueResourceTable.SetArgument(OutputValueArgument);

            CoordinateTable coordinateTable = new CoordinateTable();
            // Both coordinate entries are registered by name through SetArgument: "HardwareLimits"
            // with the values 400, 400 and 100, and "Offset" with all zeros.
            CoordinateType HwlimitCoordinate = new CoordinateType("HardwareLimits", 400, 400, 100);
            coordinateTable.SetArgument(HwlimitCoordinate);

            CoordinateType OffsetCoordinate = new CoordinateType("Offset", 0, 0, 0);
            coordinateTable.SetArgument(OffsetCoordinate);

            // The project is built from all four tables and added directly to _projectList, the
            // same path that the public AddProject uses.
            Project project = new Project("Prj_001", workTable, resourceTable, valueResourceTable, coordinateTable);
            _projectList.AddProject(project);

            //*End Command Table definition
        }

    }
}
