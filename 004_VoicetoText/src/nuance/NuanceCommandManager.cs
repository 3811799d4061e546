using System;

using com.nuance.nmsp.client.util.dictationresult;

namespace nuance
{
    /// <summary>
    /// Command Result Delegate
    /// </summary>
    /// <param name="text"></param>
    public delegate void CommandResultShow(String text);
    /// <summary>
    /// delete command result delegate
    /// </summary>
    public delegate void DelCommandResult(DictationResult dictationResult);
    /// <summary>
    /// EndOfSpeech delegate
    /// </summary>
    public delegate void EndOfSpeech();
    /// <summary>
    /// Shut down delegate
    /// </summary>
    public delegate void ShutDown();

    /// <summary>
    ///  A collection of commands can have as an interface
    /// </summary>
    interface INuanceCommand
    {
        /// <summary>
        /// start recording
        /// </summary>
        void Nuance_startRecording();
        /// <summary>
        /// stop recording
        /// </summary>
        void Nuance_stopRecording();
        /// <summary>
        /// cancel recording
        /// </summary>
        void Nuance_cancelCommand();
        /// <summary>
        /// shut down
        /// </summary>
        void Nuance_shutdown();
        /// <summary>
        /// ignore result 
        /// </summary>
        /// <param name="ignore"></param>
        void Nuance_IgnoreResult(bool ignore);
        /// <summary>
        /// enable endpoint dictaion 
        /// </summary>
        /// <param name="enable"></param>
        void Nuance_enableEndpointDictation(bool enable);

        /// <summary>
        /// Select language
        /// </summary>
        /// <param name="lang">language code</param>
        /// <param name="dictlang">langauge resource</param>
        void Nuance_selectLanguage(String lang, String dictlang);
    }
}
