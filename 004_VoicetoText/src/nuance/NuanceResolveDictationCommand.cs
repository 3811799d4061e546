using com.nuance.nmsp.client.sdk.components.resource.nmas;
using com.nuance.nmsp.client.sdk.components.resource.impl.nmas;

using com.nuance.nmsp.client.util.dictationresult;

namespace nuance
{
    /// <summary>
    /// Sends dictation and passes the reply to the static events. Listeners get either the parsed
    /// result or a fallback message, never both, since a throw skips the result event.
    /// </summary>
    public class NuanceResolveDictationCommand : NuanceCommand, INuanceCommand, PDXCommandListener
    {
        /// <summary>
        /// Returns dictation result of Speech to Text conversion.
        /// </summary>
        public static event DelCommandResult Nuance_CommandResult;

        /// <summary>
        /// Returns text if no dictation result was returned.
        /// </summary>
        public static event CommandResultShow Nuance_CommandResultShow;

        /// <summary>
        /// Creates a new Nuance Resolve Dictation Command object.
        /// </summary>
        /// <param name="nuance_cmdResult">Callback for command execution result.</param>
        public NuanceResolveDictationCommand(INuanceCommandResult nuance_cmdResult) : base("LGE_RESOLVE_DICTATION_COMMAND", nuance_cmdResult)
        {
        }

        /// <summary>
        /// Executes the Nuance Resolve Dictation Command.
        /// </summary>
        public void Nuance_startRecording()
        {
            Nuance_startRecording(this);
        }

        #region PDXCommandListener Members

        /// <summary>
        /// Callback for the asynchronous response for the PDX Command that allows commands to be specified as XML strings.
        /// </summary>
        /// <param name="nuance_result">The result of the resolution.</param>
        public void PDXQueryResultReturned(QueryResult nuance_result)
        {
            // When set, the reply is dropped and no event fires.
            if (ignore_result)
            {
                return;
            }

            byte[] dictationResult = ((PDXMessage)nuance_result).Message;
            try
            {
                Dictionary body = ((Dictionary)nuance_result).getDictionary("body");
                byte[] dresult = body.getByteString("transcription");
                DictationResult dictationFromArray = DictationResultFactory.createDictationResult(dresult);
                // The returned sentence is unused. If there is no first sentence and this throws a
                // SystemException, listeners get the fallback message instead of the result.
                dictationFromArray.sentenceAt(0);

                // Fire dictation result callback.
                if (Nuance_CommandResult != null)
                    Nuance_CommandResult(dictationFromArray);
            }
            catch (System.Collections.Generic.KeyNotFoundException) 
            {
                // KeyNotFoundException is itself a SystemException, so both catches send the same
                // message.
                if (Nuance_CommandResultShow != null)
                    Nuance_CommandResultShow("No dictation result returned!");
            }
            catch (System.SystemException) 
            {
                if (Nuance_CommandResultShow != null)
                    Nuance_CommandResultShow("No dictation result returned!");
            }
        }

        #endregion
    }
}
