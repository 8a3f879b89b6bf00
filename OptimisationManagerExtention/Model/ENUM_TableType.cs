/*
 * Selects between the history and forward result tables, as StartTest takes it.
 */
namespace OptimisationManagerExtention.Model
{
    enum ENUM_TableType
    {
        History, Forvard
    }
}
