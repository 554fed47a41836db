/*
 * Contract for checking, reading and writing the stored function-command list; ReadAsync and
 * WriteAsync return a list and void, not tasks.
 */
using System.Collections.Generic;

namespace ExpertWidget.Models.FuncCmdListParser.Interfaces
{
    public interface IFuncCmdListParser
    {
        bool IsFileExists();
        bool IsFileVerified();

        List<FunctionCommand> ReadAsync();
        void WriteAsync(IList<FunctionCommand> lstFuncCmd);
    }
}
