/*
 * Plain data types for the Fanuc adapter, with no behaviour of their own. FanucMachineSettings is
 * the shape FanucFocasProcessor.Start reads from a machine's JSON settings, and that processor
 * reads only its two cycle ignore lists. The coolant, conveyor, spindle and servo classes pair an
 * Id with FanucParameter locations and numeric limits. FanucMachineStatus keeps current and
 * previous readings as paired int fields, most starting at 0 and a few at -1.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.FanucFocasAdapter.Model
{
    public class FanucMachineSettings
    {
        public string IpAddress { get; set; }
        /// <summary>
        /// ushort limits the port to 0 to 65535. A larger number in the JSON makes deserialization
        /// throw, and Start logs that error.
        /// </summary>
        public ushort PortNumber { get; set; }
        public int RetryAfter { get; set; }
        public int PoolingInterval { get; set; }
        public int CycleEndOption { get; set; }
        /// <summary>
        /// The first letter is lower case. With System.Text.Json's default case-sensitive matching,
        /// the settings JSON must spell it cycleEndDecimalParameter.
        /// </summary>
        public int cycleEndDecimalParameter { get; set; }
	public SolbeRa.Connect.Common.Model.FanucParameter ParameterForCycleEnd { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter MacroForCycleEnd { get; set; }
        /// <summary>
        /// Comma-separated program numbers. Start splits them without trimming, so entries should
        /// have no spaces, e.g. "9000,9001".
        /// </summary>
        public string IgnoreCycleStartForProgramNumbers { get; set; }
        public string IgnoreCycleEndForProgramNumbers { get; set; }
        public string ProgramNumbersToIgnoreWithinCycle { get; set; }
        public bool MonitorOptionalStop { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForOptionalStop { get; set; }
        public bool MonitorProgrammedStop { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForProgrammedStop { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter MacroVariableForIdleReason { get; set; }
        public int ThresholdTimeInMinuteForLockingControlpanelAfterDowntimeStart { get; set; }
        public bool LockingOfMachineControlPanelRequired { get; set; }
        public int MacroForPalletChange { get; set; }
	}
   
    public class AuxillaryCoolant
    {
        public int Id { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForCoolantStatus { get; set; }
    }
    public class ChipConveyor
    {
        public int Id { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForConveyorStatus { get; set; }
    }
    public class Spindle
    {
        public int Id { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForSpindleLoad { get; set; }
        public double SplindleLoadLimit { get; set; }
        public double LamdaValue { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForSpindleTemperature { get; set; }
    }
    public class ServoMotor
    {
        public int Id { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForServoLoad { get; set; }
        public double ServoLoadLimit { get; set; }
        public double AmplifierRating { get; set; }
        public SolbeRa.Connect.Common.Model.FanucParameter ParameterForServoTemperature { get; set; }

    }

    public class FanucMachineStatus
    {      
        
        /// <summary>
        /// Starts at 1 against a previous value of -1, so the two differ before any reading is
        /// taken.
        /// </summary>
        public int currentMode = 1;
        public int previousMode = -1;
        
        public int IsCycleStarted;
        public int CurrentCycleStartStatus;
        public int PreviousCycleStartStatus;
        public int PreviousPartCount;
        public int CurrentPartCount;
        
        public int CurrentCycleEndStatus;
        public int PreviousCycleEndStatus;
        
        public int CurrentSpindleStatus;
        public int PreviousSpindleStatus;
        
        public int CurrentAxisStatus;
        public int PreviousAxisStatus;
        
        public int CurrentProgrammedStopStatus;
        public int PreviousProgrammedStopStatus;

        public int CurrentOptionalStopStatus;
        public int PreviousOptionalStopStatus;

        public int CurrentFeedHoldStatus;
        public int PreviousFeedHoldStatus;

        public int CurrentTool;
        /// <summary>
        /// -1 here and in the two previous fields below cannot equal any non-negative reading, so a
        /// first comparison with such a reading always sees a change.
        /// </summary>
        public int PreviousTool=-1;
        
        public int CurrentSSOSwitchPos;
        public int PreviousSSOSwitchPos=-1;

        public int CurrentProgrammedSpindleSpeed;
        public int PreviousProgrammedSpindleSpeed=-1;
        
        
        public int CurrentFROSwitchPos;
        public int PreviousFROSwitchPos;

        public int CurrentProgrammedFeedrate;
        public int PreviousProgrammedFeedrate;

        public int CurrentOoperaterMessageNum;
        public int PreviousOoperaterMessageNum;

        public int CurrentErrorSignalStatus;
        public int PreviousErrorSignalStatus;


        public int CurrentBadJobs;
        public int PreviousBadJobs;
    }
}
