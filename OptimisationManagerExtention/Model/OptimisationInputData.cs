using System;
using System.Linq;
using OptimisationManagerExtention.Model.Terminal;

namespace OptimisationManagerExtention.Model
{
    /// <summary>
    /// Tester settings of one terminal's run. The enum settings are kept as indexes into the fixed
    /// lists below, which the window's option lists use too.
    /// </summary>
    struct OptimisationInputData
    {
        public static readonly ENUM_Model[] Models = Enum.GetValues(typeof(ENUM_Model)).Cast<ENUM_Model>().ToArray();
        public static readonly ENUM_ExecutionDelay[] ExecutionDelays = Enum.GetValues(typeof(ENUM_ExecutionDelay)).Cast<ENUM_ExecutionDelay>().ToArray();
        public static readonly ENUM_OptimisationCriteria[] OptimisationCriterias = Enum.GetValues(typeof(ENUM_OptimisationCriteria)).Cast<ENUM_OptimisationCriteria>().ToArray();

        /// <summary>
        /// Номер счёта на исторических данных
        /// </summary>
        public uint? Login;
        public DateTime ForvardDate;
        public bool IsVisual;
        public int Deposit;
        public string Laverage;
        public string Currency;
        public int DepositIndex;
        public int ExecutionDelayIndex;
        public int ModelIndex;
        public int CurrencyIndex;
        public int LaverageIndex;
        public int OptimisationCriteriaIndex;

        public ENUM_Model Model => Models[ModelIndex];
        public ENUM_ExecutionDelay ExecutionDelay => ExecutionDelays[ExecutionDelayIndex];
        public ENUM_OptimisationCriteria GetOptimisationCriteria => OptimisationCriterias[OptimisationCriteriaIndex];
    }
}
