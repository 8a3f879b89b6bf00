/*
 * Groups a bot's name with its set-file manager and its optimisation input data.
 */
using OptimisationManagerExtention.Model.FileReaders;

namespace OptimisationManagerExtention.Model
{
    struct BotParamKeeper
    {
        public string BotName;
        public SetFileManager BotParams;
        public OptimisationInputData OptimisationData;
    }
}
