/*
 * Maps an integer channel error type to a ChannelError built from localized resource strings, or
 * to null when the type has no entry. The public DecodeErrorType method first calls
 * ReinitErrorTypesDictionary, which builds a new lookup table and stores it in the static
 * errorTypes field. It then looks the requested type up in that table. Because the table is
 * rebuilt on every call, the field holds no state that carries over between calls: each lookup
 * runs against entries created moments earlier.
 */
using System.Collections.Generic;
using Dorroro.Domain.Gsdml;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Static and, with no access modifier, internal to its assembly, so it is used without
    /// creating an instance. All of its state is the one static dictionary below, which only
    /// ReinitErrorTypesDictionary writes and only DecodeErrorType reads.
    /// </summary>
    static class ChannelErrorTypeDecoder
	{
        #region Members

        /// <summary>
        /// Keyed by the numeric error type and holding one ChannelError per known type. It is null
        /// until the first call to DecodeErrorType, and after each call it refers to the most
        /// recently built table. Reading it directly without going through DecodeErrorType would
        /// risk a null reference before that first call.
        /// </summary>
        private static Dictionary<int, ChannelError> errorTypes ;

        #endregion

        #region Public methods

	    /// <summary>
	    /// Returns the ChannelError registered for type, or null when type is not a key. Callers
	    /// must check for null, because codes outside the table do not throw. They get no fallback
	    /// entry either, not even the one registered under 0x00. Each call hands back a newly
	    /// constructed ChannelError, so two calls with the same type return different objects
	    /// holding the same resource strings.
	    /// </summary>
	    public static ChannelError DecodeErrorType(int type)
	    {
	        // This must run before the lookup. On the first call errorTypes is still null, and
	        // ContainsKey on it would throw a NullReferenceException. Running it every time also
	        // means the strings in the returned object are whatever the Properties.Resources
	        // properties return at the moment of the call.
	        ReinitErrorTypesDictionary() ;

	        // This checks the key before indexing because the Dictionary indexer throws
	        // KeyNotFoundException for a missing key. The check turns that case into the null
	        // return below. Negative values and gaps in the table, such as 0x1B through 0x1E or
	        // 0x8006, all fail here.
	        if (errorTypes.ContainsKey(type))
	        {
	            // For example, DecodeErrorType(0x13) returns the object built from the E0013 and
	            // E0013Help resources. DecodeErrorType(0x0C) returns the object built from the
	            // UnknownError resource used twice.
	            return errorTypes[type] ;
	        }

	        // Reached for any type without an entry. For example, DecodeErrorType(0x20) finds no
	        // key between the 0x1F entry and the 0x40 block and returns null. So does
	        // DecodeErrorType(0x8006), even though its neighbours 0x8005 and 0x8007 both decode.
	        return null ;
	    }

        #endregion

        #region Non-public methods

	    /// <summary>
	    /// Builds the complete type-to-ChannelError table and assigns it to errorTypes, replacing
	    /// whatever table the field held before. It takes no input and returns nothing; its only
	    /// effect is that assignment. DecodeErrorType is its only caller shown here.
	    /// </summary>
	    private static void ReinitErrorTypesDictionary()
	    {
	        // The collection initializer calls Add once per entry, so a repeated key would throw
	        // ArgumentException here and make every DecodeErrorType call fail. Check for
	        // duplicates when you add codes. The order in which entries are written does not
	        // matter for lookup, so the 0x40 to 0x4F block can follow the 0x8000 block. The keys
	        // present are 0x00 to 0x1A, 0x1F, 0x40 to 0x4F, 0x8000 to 0x8005 and 0x8007 to 0x800E.
	        // Entries 0x00 and 0x0B to 0x0E pass the UnknownError resource as both constructor
	        // arguments. Most other entries pass a resource named after their code first. The
	        // second argument is that resource's Help counterpart (for example 0x01, 0x0F, 0x13,
	        // 0x8007 and 0x800A), or the same resource again (for example 0x09, 0x11, 0x1F, 0x8000
	        // and 0x800C). The sixteen entries from 0x40 to 0x4F pass a literal empty string as
	        // the second argument instead of a resource. A new code needs its resource properties
	        // to exist in Properties.Resources before this file compiles.
	        errorTypes = new Dictionary<int, ChannelError>
	                         {
	                             {
	                                 0x00,
	                                 new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError)
	                                 }, {
	                                        0x01,
	                                        new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0001,
	                                                         Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0001Help)
	                                        },
	                             { 0x02, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0002,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0002Help)}, 
							 { 0x03,
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0003,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0003Help)}, 
							 { 0x04, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0004,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0004Help)}, 
							 { 0x05, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0005,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0005Help)}, 
                                     { 0x06, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0006,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0006Help)}, 
                                     { 0x07, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0007,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0007Help)}, 
                                     { 0x08, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0008,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0008Help)}, 
                                     { 0x09, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0009,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0009)}, 
                                     { 0x0A, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E000A,
	                                                  Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E000A)}, 
                                     { 0x0B, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError)}, 
                                     { 0x0C, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError)}, 
                                     { 0x0D, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError)}, 
                                     { 0x0E, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_UnknownError)}, 
                                     { 0x0F, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E000F,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E000FHelp)}, 
                                     { 0x10, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0010,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0010Help)}, 
                                     { 0x11, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0011,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0011)}, 
                                     { 0x12, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0012,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0012)}, 
                                     { 0x13, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0013,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0013Help)}, 
                                     { 0x14, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0014,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0014)}, 
                                     { 0x15, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0015,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0015)}, 
                                     { 0x16, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0016,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0016)}, 
                                     { 0x17, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0017,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0017)}, 
                                     { 0x18, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0018,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0018)}, 
                                     { 0x19, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0019,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0019)}, 
                                     { 0x1A, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E001A,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E001A)}, 
                                     { 0x1F, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E001F,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E001F)}, 

                                     { 0x8000, 
									new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8000,
	                                                 Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8000)},
	                                 { 0x8001, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8001,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8001)},
	                                 { 0x8002, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8002,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8002)},
	                                 { 0x8003, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8003,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8003)},
	                                 { 0x8004, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8004,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8004)},
	                                 { 0x8005, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8005,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8005)},
	                                  { 0x8007, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8007,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8007Help)},
	                                  { 0x8008, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8008,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8008Help)},
	                                 { 0x8009, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8009,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E8009Help)},
	                                 { 0x800A, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800A,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800AHelp)},
	                                 { 0x800B, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800B,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800BHelp)},
	                                 { 0x800C, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800C,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800C)},
	                                 { 0x800D, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800D,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800DHelp)},
	                                 { 0x800E, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800E,
	                                             Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E800EHelp)},
	                                 { 0x40, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0040,
	                                             "")},
	                                 { 0x41, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0041,
	                                             "")},
	                                 { 0x42, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0042,
	                                             "")},
	                                 { 0x43, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0043,
	                                             "")},
	                                 { 0x44, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0044,
	                                             "")},
	                                 { 0x45, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0045,
	                                             "")},
	                                 { 0x46, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0046,
	                                             "")},
	                                 { 0x47, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0047,
	                                             "")},
	                                 { 0x48, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0048,
	                                             "")},
	                                 { 0x49, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E0049,
	                                             "")},
	                                 { 0x4A, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004A,
	                                             "")},
	                                 { 0x4B, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004B,
	                                             "")},
	                                 { 0x4C, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004C,
	                                             "")},
	                                 { 0x4D, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004D,
	                                             "")},
	                                 { 0x4E, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004E,
	                                             "")},
	                                 { 0x4F, 
											new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ChannelErrorTypeDecoder_E004F,
	                                             "")},
	                             };
	    }

        #endregion
    }
}
