using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using com.nuance.nmsp.client.sdk.components.general;
using System.Globalization;

using com.nuance.nmsp.client.sdk.components.resource.common;
using com.nuance.nmsp.client.sdk.components.resource.nmas;

using com.nuance.nmsp.client.sdk.common.defines;
using com.nuance.nmsp.client.sdk.components.audiorecord;

using Microsoft.Xna.Framework.Audio;

namespace nuance
{
	public class NuanceCommand : ManagerListener, NMASResourceListener, ResourceListener, PDXCommandListener, NMSPAudioRecordListener
	{
		/// <summary>
		/// These three fields are static, so every NuanceCommand shares them. Constructing another
		/// instance replaces the manager, resource and dictionary parameter for all existing
		/// instances.
		/// </summary>
		private static Manager nuance_manager = null;
		private static NMASResource nuance_nmasResource = null;
		private static NMASParameter nuance_nmasParameter = null;

		// about access information.
		private const Int16 NUANCE_NMSP_GW_PORT = 443;
		private string NUANCE_NMSP_GW_ADDRESS = string.Empty; // will be filled at constructor

		// Please change the following values to your app id and app key.
		private const string nuance_id = "YOUR_APP_ID";
		private Byte[] nuance_key = new Byte[64]; // placeholder: application key


		private AudioParam nuance_audioParam;

		private Command nuance_nmasCommand;

		private Recorder nuance_recorder;

		// Advanced Parameters -- end point dictation : start, buffer size, etc.
		private Boolean nuance_enpoint_dictation_enabled; // is enpoint dictation enabled.

		// Language related options
		private String nuance_lang;

		private String nuance_dictlang;

		public delegate void EndOfSpeech();

		static public event EndOfSpeech Nuance_EndOfSpeech;

		protected INuanceCommandResult nuance_commandResult;


		public bool ignore_result;

		public void Nuance_IgnoreResult(bool ignore)
		{
			this.ignore_result = ignore;
		}

		Microphone mic;
		NMSPDefines.Codec nuance_codec;

		public NuanceCommand(String nuance_command_name, INuanceCommandResult nuance_commandResult)
		{
			this.nuance_command_name = nuance_command_name;
			this.nuance_commandResult = nuance_commandResult;

			List<Parameter> ParamList = new List<Parameter>();
			Parameter ProductIDParam = new Parameter("ProductID", Encoding.UTF8.GetBytes("YOUR_PRODUCT_ID"), Parameter.TYPE.STRING);
			ParamList.Add(ProductIDParam);
			mic = Microphone.Default;
			// The codec follows the default microphone's rate: 16000 gives PCM_16k and 44100 gives
			// PCM_44_1k. Every other rate falls back to PCM_8k.
			switch (mic.SampleRate)
			{
				case 16000:
					this.nuance_codec = NMSPDefines.Codec.PCM_16k;
					break;

				case 44100:
					this.nuance_codec = NMSPDefines.Codec.PCM_44_1k;
					break;

				default:
					this.nuance_codec = NMSPDefines.Codec.PCM_8k;
					break;
			}

			switch (CultureInfo.CurrentUICulture.Name)
			{
				//North America
				case "en-US": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.1"; break;
				case "es-US": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.2"; break;

				//Europe
				case "en-GB": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.3"; break;
				case "fr-FR": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.4"; break;
				case "it-IT": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.5"; break;
				case "de-DE": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.6"; break;
				case "es-ES": this.NUANCE_NMSP_GW_ADDRESS = "203.0.113.7"; break;
			}
			// The manager must exist before the resource, and the resource before the dictionary,
			// because each is created from the previous one.
			nuance_manager = ManagerFactory.createManager(this.NUANCE_NMSP_GW_ADDRESS, NUANCE_NMSP_GW_PORT, nuance_id, nuance_key, nuance_codec, ParamList, this);

			nuance_nmasResource = NMASResourceFactory.createNMASResource(nuance_manager, this, null/*parameter*/, "LGEcommand");

			Dictionary newDict;
			newDict = nuance_nmasResource.createPDXDictionary();

			// note that we must explicitly specify the types of the elements in the dictionary.
			newDict.addUTF8String(nuance.NuanceCommand.KEY_EDIT_BOX_TYPE, nuance.NuanceCommand.VST_VMODE_DICT_TYPE_SHORT_MESSAGE);
			// The dictionary parameter is built once here and resent with every command that
			// Nuance_startRecording creates.
			nuance_nmasParameter = nuance_nmasResource.createPDXDictParam(nuance.NuanceCommand.DICTIONARY_PARAM, newDict);
		}

		string nuance_command_name;
		public string NUANCE_COMMAND_NAME
		{
			get
			{
				return nuance_command_name;
			}
		}

		public const String LGE_RESOLVE_DICTATION_COMMAND = "LGE_RESOLVE_DICTATION_COMMAND";
		public const String LGE_ONESHOT_COMMAND = "LGE_ONESHOT_COMMAND";

		public const String DICTIONARY_PARAM = "COMMAND_CONTEXT";
		public const String AUDIO_PARAM = "COMMAND_INPUT";

		// List of parameters supported by PDX commands
		// Editbox type
		public const String KEY_EDIT_BOX_TYPE = "edit_box_type";
		// These strings are used by the edit_box_type parameter to guide recognition
		// the types supported by voice search
		public const String KEY_APP_INFO = "app_info";
		public const String KEY_CONTEXT_USED = "context_used";
		public const String VST_VMODE_DICT_TYPE_UNKNOWN = "VST_VMODE_DICT_TYPE_UNKNOWN";
		public const String VST_VMODE_DICT_TYPE_WEB_TEXT = "VST_VMODE_DICT_TYPE_WEB_TEXT";
		public const String VST_VMODE_DICT_TYPE_WEB_SEARCH = "VST_VMODE_DICT_TYPE_WEB_SEARCH";
		public const String VST_VMODE_DICT_TYPE_WEB_ADDRESS = "VST_VMODE_DICT_TYPE_WEB_ADDRESS";
		public const String VST_VMODE_DICT_TYPE_SHORT_MESSAGE = "VST_VMODE_DICT_TYPE_SHORT_MESSAGE";
		public const String VST_VMODE_DICT_TYPE_LONG_MESSAGE = "VST_VMODE_DICT_TYPE_LONG_MESSAGE";
		public const String VST_VMODE_DICT_TYPE_PERSON_NAME = "VST_VMODE_DICT_TYPE_PERSON_NAME";
		public const String VST_VMODE_DICT_TYPE_EMAIL_SUBJECT = "VST_VMODE_DICT_TYPE_EMAIL_SUBJECT";
		public const String VST_VMODE_DICT_TYPE_EMAIL_ADDRESS = "VST_VMODE_DICT_TYPE_EMAIL_ADDRESS";
		public const String VST_VMODE_DICT_TYPE_DATE_TIME = "VST_VMODE_DICT_TYPE_DATE_TIME";
		public const String VST_VMODE_DICT_TYPE_NUMBERS = "VST_VMODE_DICT_TYPE_NUMBERS";
		public const String VST_VMODE_DICT_TYPE_PHONE_NUMBER = "VST_VMODE_DICT_TYPE_PHONE_NUMBER";
		public const String VST_VMODE_DICT_TYPE_ADDRESS = "VST_VMODE_DICT_TYPE_ADDRESS";

		// necessary APIs
		public void Nuance_startRecording(PDXCommandListener nuance_commandListener)
		{
			// Each new recording clears any earlier ignore request, so this run's error and retry
			// callbacks reach the screen again.
			Nuance_IgnoreResult(false);

			// When we initiate a single recognition, we need a command and a dictionary
			// to go with it.
			this.nuance_audioParam = nuance_nmasResource.createPDXAudioParam(AUDIO_PARAM);

			List<Parameter> ParamList = new List<Parameter>();
			// The endpoint parameters are added only when endpoint dictation is enabled. Otherwise
			// the recorder gets an empty list. The values travel as UTF-8 strings.
			if (this.nuance_enpoint_dictation_enabled)
			{
				Parameter StopOnEndOfSpeech = new Parameter("ep.StopOnEndOfSpeech", Encoding.UTF8.GetBytes("TRUE"), Parameter.TYPE.STRING);
				ParamList.Add(StopOnEndOfSpeech);
				Parameter VadLongUtterance = new Parameter("ep.VadLongUtterance", Encoding.UTF8.GetBytes("TRUE"), Parameter.TYPE.STRING);
				ParamList.Add(VadLongUtterance);

				Parameter EPDtoFSR = new Parameter("ep.VadInterSpeechLength", Encoding.UTF8.GetBytes("70"), Parameter.TYPE.STRING);
				ParamList.Add(EPDtoFSR);
			}

			try
			{
				// The audio parameter is the recorder's sink, so it must exist before the recorder
				// is created. If creation throws InvalidOperationException, nothing records and no
				// command is sent; the error is shown like a query error.
				nuance_recorder = NMSPAudioManager.createRecorder(this, nuance_audioParam/*our sink*/, nuance_manager, ParamList);
			}
			catch (System.InvalidOperationException e)
			{
				NuanceCommand.Nuance_CommandResultShow("Error: " + e.Message);
				return;
			}

			nuance_recorder.record();

			// The default is stored in the field, so later recordings keep "enus" until
			// Nuance_selectLanguage sets another value.
			if (string.IsNullOrEmpty(nuance_dictlang))
				nuance_dictlang = "enus"; // default language

			// The command is created only after recording has started. The dictionary parameter is
			// sent before the audio parameter, and end() closes the command once both are queued.
			this.nuance_nmasCommand = nuance_nmasResource.createCommand(nuance_commandListener, NUANCE_COMMAND_NAME, "1", nuance_dictlang, "AT&T", "GW910", ResourceUtil.UniqueID, null, 60000);

			nuance_nmasCommand.sendParam(nuance_nmasParameter);
			nuance_nmasCommand.sendParam(nuance_audioParam);
			nuance_nmasCommand.end();
		}

		public void Nuance_stopRecording()
		{
			if (nuance_recorder != null)
			{
				nuance_recorder.stop();
				nuance_recorder = null;
			}
		}

		public void Nuance_cancelCommand()
		{

			// PDX Command: Cancel
			if (nuance_recorder != null)
			{
				nuance_recorder.stop();
				nuance_recorder = null;
			}

			// The command field is never cleared. After the first Nuance_startRecording, this
			// check always passes and the resource is freed.
			if (nuance_nmasCommand == null)
				return;

			if (nuance_nmasResource != null)
			{  // free the resource
				try
				{
					nuance_nmasResource.freeResource(0);
				}
				catch (ResourceException)
				{
					// ignore return code -- if there was a serious error, the ResourceListener
					// notification will be invoked
				}
				// A freed resource takes no more commands, so the shared reference gets a new one
				// for the next recording.
				nuance_nmasResource = NMASResourceFactory.createNMASResource(nuance_manager, this, null/*parameter*/, "LGEcommand");
			}
		}

		public void Nuance_shutdown()
		{
			if (nuance_recorder != null)
			{
				nuance_recorder.stop();
				nuance_recorder = null;
			}

			if (nuance_nmasResource != null)
			{
				try
				{
					nuance_nmasResource.freeResource(0);
				}
				catch (ResourceException)
				{
					// ignore return code -- if there was a serious error, the ResourceListener
					// notification will be invoked
				}
				// Clearing the reference makes a later cancel or shutdown skip freeing the
				// resource.
				nuance_nmasResource = null;
			}

			if (nuance_manager != null)
			{
				// The manager reference is kept, so calling Nuance_shutdown again calls shutdown()
				// on the same manager.
				nuance_manager.shutdown();
			}
		}


		// Information
		public void Nuance_enableEndpointDictation(Boolean enable)
		{
			nuance_enpoint_dictation_enabled = enable;
		}

		// Dictionary option
		public void Nuance_selectLanguage(String lang, String dictlang)
		{
			this.nuance_lang = lang;
			this.nuance_dictlang = dictlang;
		}

		public static event CommandResultShow Nuance_CommandResultShow;
		public delegate void CommandResultShow(String msg);

		// Implement Interfaces coming from Delegate Functions in NuanceSDK (Recorrder, ManageListener, CommandListener, NMASResource...)
		public void connected(String nuance_sessionId)
		{
		}

		public void disconnected()
		{
		}

		public void connectionFailed()
		{
			// The static event is raised without a null check. A handler must be subscribed to
			// Nuance_CommandResultShow before any connection, error, retry or timeout callback
			// arrives, or the call throws NullReferenceException.
			NuanceCommand.Nuance_CommandResultShow("Connection Failed!");
		}

		public void PDXCommandCreated(String sessionId)
		{
		}

		public void PDXCreateCommandFailed()
		{
		}

		public void setParameterCompleted(short statusCode, List<Parameter> parameters, long requestId)
		{
		}

		public void setParameterFailed(short statusCode, short completionCause, long requestId)
		{
		}

		public void getParameterCompleted(short statusCode, List<Parameter> parameters, long requestId)
		{
		}

		public void getParameterFailed(short statusCode, short completionCause, long requestId)
		{
		}

		public void resourceUnloaded(short eventCode)
		{
		}

		public void PDXQueryResultReturned(com.nuance.nmsp.client.sdk.components.resource.nmas.QueryResult nuance_result)
		{
		}

		public void PDXQueryErrorReturned(com.nuance.nmsp.client.sdk.components.resource.nmas.QueryError error)
		{
			// The ignore flag filters only error and retry results. Connection failures and
			// timeouts are still shown.
			if (this.ignore_result)
				return;

			NuanceCommand.Nuance_CommandResultShow("Error: " + error.Error + "\nDescription: " + error.Description + "\nParameter: " + error.Parameter);
		}

		public void PDXQueryRetryReturned(com.nuance.nmsp.client.sdk.components.resource.nmas.QueryRetry nuance_retry)
		{
			if (this.ignore_result)
				return;

			// NoSpeech
			switch (nuance_retry.Cause)
			{
				// 0x02 and 0x59 show the same message to the user.
				case 0x02:  // NO_SPEECH_DETECTED
					NuanceCommand.Nuance_CommandResultShow("No speech detected. Please try again.");
					break;
				case 0x53:  // Failed to interpret speech
					NuanceCommand.Nuance_CommandResultShow("Interpretation failed for the command");
					break;
				case 0x59:  // 89 EPD_NOSPEECH_AFTER
					NuanceCommand.Nuance_CommandResultShow("No speech detected. Please try again.");
					break;
				default:
					// For an unlisted cause, the raw cause, name and prompt are shown so the code
					// can be identified.
					NuanceCommand.Nuance_CommandResultShow("Error: Retry\nCause: " + nuance_retry.Cause + "\nName: " + nuance_retry.Name + "\nPrompt: " + nuance_retry.Prompt);
					break;
			}
		}

		public void PDXCommandEvent(PDXCommandEvent nuance_eventCode)
		{
			switch (nuance_eventCode)
			{
				case com.nuance.nmsp.client.sdk.components.resource.nmas.PDXCommandEvent.ERROR_QAC_TIMEOUT:  // list (NSP_QAC_ERROR_TIMEOUT) == NMSP Component Error Codes
					NuanceCommand.Nuance_CommandResultShow("Timed out waiting for result");
					break;
			}
		}

		public void recorderUpdate(Recorder recorder, RecorderEvent nuance_recordEvent, Object eventData)
		{
			switch (nuance_recordEvent)
			{
				// Level and endpointer updates are deliberately dropped. Only EVENT_STOP is
				// forwarded.
				case RecorderEvent.EVENT_CLIPPING_PERCENT:
				case RecorderEvent.EVENT_ENDPOINTER:
				case RecorderEvent.EVENT_ENDPOINTER_AMPLITUDE:
				case RecorderEvent.EVENT_ENDPOINTER_CALIBRATION:
				case RecorderEvent.EVENT_ENDPOINTER_VAD:
				case RecorderEvent.EVENT_MAX_AMPLITUDE:
				case RecorderEvent.EVENT_HEADROOM:
					break;

				case RecorderEvent.EVENT_STOP:
					// Nuance_EndOfSpeech is also raised without a null check, so it needs a
					// subscriber before the recorder reports EVENT_STOP. A cancelled recording
					// (ignore_result) has no end of speech to show.
					if (!this.ignore_result)
						Nuance_EndOfSpeech();
					break;
			}
		}
	}
}
