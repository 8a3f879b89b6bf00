/*
 * Member names become XPath steps in GetItem, so each must equal a section element under Settings.
 */
namespace OptimisationManagerExtention.Model.FileReaders
{
    enum NodeType
    {
        ConfigCreator_inputData, OptimisationInputData
    }
}
