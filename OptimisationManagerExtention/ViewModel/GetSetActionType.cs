/*
 * Four access kinds that pair get or set with a value or an index.
 */
namespace OptimisationManagerExtention.ViewModel
{
    enum GetSetActionType
    {
        Get_Value, Set_Value, Get_Index, Set_Index
    }
}
