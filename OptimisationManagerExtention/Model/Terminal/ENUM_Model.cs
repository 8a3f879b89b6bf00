/*
 * Testing model choices with explicit values 0 to 4 in declaration order.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_Model
    {
        Every_tick = 0,
        OHLC_1_minute = 1,
        Open_pricies_only = 2,
        Math_calculations = 3,
        Every_tick_based_on_real_ticks = 4
    }
}
