/*
 * Section kinds with implicit values 0 to 6 in declaration order.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_SectionType
    {
        Common, Charts, Experts, Objects, Email, StartUp, Tester
    }
}
