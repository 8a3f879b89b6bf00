/*
 * Optimisation modes numbered 0 to 3 implicitly; Settings.xml stores them as these integers.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_OptimisationMode
    {
        Disabled, Slow_complete_algorithm, Fast_genetic_based_algorithm, All_symbols_selected_in_Market_Watch
    }
}
