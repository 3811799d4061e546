/*
 * Receives the server's answer to a one-shot voice command and passes it to static event
 * subscribers. For a "Memo" command, the transcription bytes are taken from the nested Memo and
 * body dictionaries, turned into a DictationResult and passed to Nuance_CommandResult. Any other
 * command name is passed as text to Nuance_CommandResultShow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.nuance.nmsp.client.sdk.components.audio;
using com.nuance.nmsp.client.sdk.components.audioio;
using com.nuance.nmsp.client.sdk.components.batch;
using com.nuance.nmsp.client.sdk.components.core;
using com.nuance.nmsp.client.sdk.components.general;
using com.nuance.nmsp.client.sdk.components.general.recognize;
using com.nuance.nmsp.client.sdk.components.general.transaction;
using com.nuance.nmsp.client.sdk.components.resource;
using com.nuance.nmsp.client.sdk.components.resource.nmas;
using com.nuance.nmsp.client.util;
using com.nuance.nmsp.client.util.dictationresult;

namespace nuance
{
    public class NuanceOneShotCommand : NuanceCommand, PDXCommandListener
    {
        /// <summary>
        /// These events are static, so their handlers are shared by all instances. Both are raised
        /// without a null check, so a handler must be attached before a result arrives.
        /// </summary>
        public static event DelCommandResult Nuance_CommandResult;
        public static event CommandResultShow Nuance_CommandResultShow;

        public NuanceOneShotCommand(INuanceCommandResult nuance_cmdResult)
            : base("LGE_ONESHOT_COMMAND", nuance_cmdResult)
        {
            
        }

        public void Nuance_startRecording()
        {
            // Passes this object, which implements PDXCommandListener, so the query result comes
            // back to PDXQueryResultReturned.
            Nuance_startRecording(this);
        }

        public void PDXQueryResultReturned(QueryResult nuance_result)
        {
            String strPDXresult = nuance_result.getUTF8String("command");

            // The comparison ignores case, so "memo" also takes this branch.
            if (strPDXresult.Equals("Memo", StringComparison.OrdinalIgnoreCase))
            {
                if (nuance_result.containsKey("Memo"))
                {
                    Dictionary memo_dictionary = nuance_result.getDictionary("Memo");
                    
                    if (memo_dictionary.containsKey("body"))
                    {
                        Dictionary body_dictionary = memo_dictionary.getDictionary("body");

                        if (body_dictionary.containsKey("transcription"))
                        {
                            byte[] byteTranscription = body_dictionary.getByteString("transcription");

                            DictationResult dict_result = DictationResultFactory.createDictationResult(byteTranscription);
                            
                            Nuance_CommandResult(dict_result);
                        }
                        else
                        {
                            // A body without a transcription is reported as a null result, not as
                            // a message.
                            Nuance_CommandResult(null);
                        }
                    }
                    else
                    {
                        Nuance_CommandResultShow("Couldn't read the result!");
                    }
                }
                else
                {
                    // A missing Memo or body dictionary shows a fixed message instead of raising
                    // the result event.
                    Nuance_CommandResultShow("Couldn't read the result!");
                }
            }
            else
            {
                // For any command other than Memo, the command name itself is what gets shown.
                Nuance_CommandResultShow(strPDXresult);
            }

        }
    }
}
