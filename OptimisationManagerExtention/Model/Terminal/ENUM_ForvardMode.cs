/*
 * Forward period choices with implicit values 0 to 4, Disabled first.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_ForvardMode
    {
        Disabled, Half, Third, Fourth, Custom
    }
}
