/*
 * Execution delay options with explicit integer values; Random_Delay is -1, and the declaration
 * order is not the numeric order.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_ExecutionDelay
    {
        Without_Delay = 0,
        Random_Delay = -1,
        ms_2 = 2,
        ms_1 = 1,
        ms_5 = 5,
        ms_10 = 10,
        ms_20 = 20,
        ms_50 = 50,
        ms_100 = 100,
        ms_500 = 500,
        ms_1000 = 1000

    }
}
