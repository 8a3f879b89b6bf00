/*
 * Optimisation criterion choices numbered 0 to 6 explicitly, Balance first and Custom last.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_OptimisationCriteria
    {
        Balance = 0,
        Balance__Profit_factor = 1,
        Balance__Expected_Payoff = 2,
        Balance__Min_DD = 3,
        Balance__Recovery_factor = 4,
        Balance__Sharp_ratio = 5,
        Custom = 6
    }
}
