/*
 * Turns the fields of an ArInfo into readable text and simple flags. The constructor builds three
 * lookup tables: fixed state labels keyed by operation code, and resource-backed error texts and
 * abort reasons keyed by number. A language change replaces all three with new dictionaries and
 * refills them in the same order. GetDescription combines the tables step by step, GetDataStatus
 * tests one bit of the data status, and IsArEstablished classifies the operation code; none of
 * them changes any state.
 */
using Dorroro.Domain;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Dorroro.IoCheckerApplication
{
    public class ArDecoder
    {

        /// <summary>
        /// The four fill calls rely on the dictionaries being empty, because every one of them uses
        /// Dictionary.Add and would throw on a repeated key.
        /// </summary>
        public ArDecoder(ILanguageManager languageManager)
        {
            this.ArStateDescriptions = new Dictionary<int, string>();
            this.ArErrorCodes = new Dictionary<int, string>();
            this.ArAbortReasons = new Dictionary<int, string>();
            this.CreateStateDescriptionDatabase();
            this.CreateErrorCodeDatabase();
            this.CreateReasonDatabase();
            this.CreateReasonDatabase2();

            // New dictionaries are created instead of clearing the old ones, so a table a caller
            // read from a property before the switch keeps its old contents and is no longer the
            // one the decoder uses. The lambda captures this decoder, keeping it alive while the
            // subscription exists.
            languageManager.LanguageChanged += (sender, args) =>
            {
                this.ArStateDescriptions = new Dictionary<int, string>();
                this.ArErrorCodes = new Dictionary<int, string>();
                this.ArAbortReasons = new Dictionary<int, string>();

                this.CreateStateDescriptionDatabase();
                this.CreateErrorCodeDatabase();
                this.CreateReasonDatabase();
                this.CreateReasonDatabase2();
            };
        }

        /// <summary>
        /// State labels are fixed literal strings, so they read the same after a language change
        /// even though the table is rebuilt.
        /// </summary>
        public Dictionary<int, string> ArStateDescriptions { get; set; }

        /// <summary>
        /// Keys 0 to 15; any other ErrorType is treated as unknown by GetDescription.
        /// </summary>
        public Dictionary<int, string> ArErrorCodes { get; set; }

        /// <summary>
        /// Keys 0 to 41, filled in two halves by CreateReasonDatabase and CreateReasonDatabase2.
        /// </summary>
        public Dictionary<int, string> ArAbortReasons { get; set; }



        /// <summary>
        /// Each lookup runs only if the one before it succeeded. If all three succeed the result is
        /// the state, error and reason texts on three lines joined by "\n". If only the reason is
        /// missing, the state and error texts are passed to the ReasonUnknown format string. If the
        /// error is missing, only the state label is returned and the reason is ignored. If the
        /// operation code is unknown, the UnknownAr text is returned. Example: OperationCode
        /// ArAbortInd, ErrorType 3 and Reason 50 give the format string filled with "ArAbortInd"
        /// and error text 3.
        /// </summary>
        public string GetDescription(ArInfo arInfo)
        {
            string desciption;
            if (this.ArStateDescriptions.TryGetValue(arInfo.OperationCode, out desciption))
            {
                string errorCode;
                // ErrorType 0 is in the table, so a state with no error still reaches the reason
                // lookup.
                if (this.ArErrorCodes.TryGetValue(arInfo.ErrorType, out errorCode))
                {
                    string abortInfo;
                    if (this.ArAbortReasons.TryGetValue(arInfo.Reason, out abortInfo))
                        return desciption + "\n" + errorCode + "\n" + abortInfo;
                    else
                        return String.Format(Resources.Msg_IoCheckerApplication_ArDecoder_ReasonUnknown, desciption, errorCode);
                }
                else
                    return desciption;
            }
            else
                return Resources.Msg_IoCheckerApplication_ArDecoder_UnknownAr;

        }

        /// <summary>
        /// Returns true when bit 3 of DataStatus is clear and false when it is set; no other bit
        /// counts. Example: 0x35 &amp; 0x08 is 0, so true; 0x0C &amp; 0x08 is 0x08, so false.
        /// </summary>
        public bool GetDataStatus(ArInfo arInfo)
        {
            return (arInfo.DataStatus & 0x08) != 0x08;

        }

        /// <summary>
        /// Only the abort and offline codes, indications and responses alike, return false; every
        /// other value returns true. That includes codes that have no entry in the state table.
        /// </summary>
        public bool IsArEstablished(ArInfo arInfo)
        {
            switch (arInfo.OperationCode)
            {
                // Both the indication and the response of each of the three stages count as not
                // established, so the answer does not depend on which of the pair arrived.
                case (int)OperationCode.ArAbortInd:
                case (int)OperationCode.ArAbortRsp:
                case (int)OperationCode.ArPreOfflineInd:
                case (int)OperationCode.ArPreOfflineRsp:
                case (int)OperationCode.ArOfflineInd:
                case (int)OperationCode.ArOfflineRsp:

                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// The keys are cast from OperationCode, so this table and the switch in IsArEstablished
        /// both follow that enum's values. Two members with the same value would make Add throw
        /// here.
        /// </summary>
        private void CreateStateDescriptionDatabase()
        {
            this.ArStateDescriptions.Add((int)OperationCode.ArAbortInd, "ArAbortInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArAbortRsp, "ArAbortRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArPreDataInd, "ArPreDataInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArPreDataRsp, "ArPreDataRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArPreOfflineInd, "ArPreOfflineInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArPreOfflineRsp, "ArPreOfflineRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArInDataInd, "ArInDataInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArInDataRsp, "ArInDataRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArOfflineInd, "ArOfflineInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArOfflineRsp, "ArOfflineRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArDataStatusInd, "ArDataStatusInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArDataStatusRsp, "ArDataStatusRsp");
            // The only label that differs from its enum member name, adding a space.
            this.ArStateDescriptions.Add((int)OperationCode.PrmUpdate, "Prm Update");
            this.ArStateDescriptions.Add((int)OperationCode.ArPrmBeginInd, "ArPrmBeginInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArPrmBeginRsp, "ArPrmBeginRsp");
            this.ArStateDescriptions.Add((int)OperationCode.ArPrmInDataInd, "ArPrmInDataInd");
            this.ArStateDescriptions.Add((int)OperationCode.ArPrmInDataRsp, "ArPrmInDataRsp");
        }

        /// <summary>
        /// ErrorType 0 has its own text, so a zero error code still decodes to a message rather
        /// than falling back to the state label alone.
        /// </summary>
        private void CreateErrorCodeDatabase()
        {
            this.ArErrorCodes.Add(0, Resources.Msg_IoCheckerApplication_ArDecoder_NoProblem);
            this.ArErrorCodes.Add(1, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode01);
            this.ArErrorCodes.Add(2, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode02);
            this.ArErrorCodes.Add(3, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode03);
            this.ArErrorCodes.Add(4, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode04);
            this.ArErrorCodes.Add(5, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode05);
            this.ArErrorCodes.Add(6, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode06);
            this.ArErrorCodes.Add(7, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode07);
            this.ArErrorCodes.Add(8, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode08);
            this.ArErrorCodes.Add(9, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode09);
            this.ArErrorCodes.Add(10, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode10);
            this.ArErrorCodes.Add(11, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode11);
            this.ArErrorCodes.Add(12, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode12);
            this.ArErrorCodes.Add(13, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode13);
            this.ArErrorCodes.Add(14, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode14);
            this.ArErrorCodes.Add(15, Resources.Msg_IoCheckerApplication_ArDecoder_ErrorCode15);
        }

        /// <summary>
        /// Adds reasons 0 to 20. The constructor and the language handler call it before
        /// CreateReasonDatabase2, and the two ranges do not overlap, so together they give the keys
        /// 0 to 41 with no gap.
        /// </summary>
        private void CreateReasonDatabase()
        {
            this.ArAbortReasons.Add(0, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason00);
            this.ArAbortReasons.Add(1, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason01);
            this.ArAbortReasons.Add(2, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason02);
            this.ArAbortReasons.Add(3, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason03);
            this.ArAbortReasons.Add(4, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason04);
            this.ArAbortReasons.Add(5, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason05);
            this.ArAbortReasons.Add(6, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason06);
            this.ArAbortReasons.Add(7, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason07);
            this.ArAbortReasons.Add(8, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason08);
            this.ArAbortReasons.Add(9, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason09);
            this.ArAbortReasons.Add(10, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason10);
            this.ArAbortReasons.Add(11, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason11);
            this.ArAbortReasons.Add(12, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason12);
            this.ArAbortReasons.Add(13, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason13);
            this.ArAbortReasons.Add(14, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason14);
            this.ArAbortReasons.Add(15, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason15);
            this.ArAbortReasons.Add(16, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason16);
            this.ArAbortReasons.Add(17, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason17);
            this.ArAbortReasons.Add(18, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason18);
            this.ArAbortReasons.Add(19, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason19);
            this.ArAbortReasons.Add(20, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason20);
        }

        /// <summary>
        /// Adds reasons 21 to 41. Because the ranges do not overlap, either half can be refilled in
        /// a new table without clashing with the other.
        /// </summary>
        private void CreateReasonDatabase2()
        {
            this.ArAbortReasons.Add(21, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason21);
            this.ArAbortReasons.Add(22, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason22);
            this.ArAbortReasons.Add(23, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason23);
            this.ArAbortReasons.Add(24, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason24);
            this.ArAbortReasons.Add(25, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason25);
            this.ArAbortReasons.Add(26, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason26);
            this.ArAbortReasons.Add(27, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason27);
            this.ArAbortReasons.Add(28, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason28);
            this.ArAbortReasons.Add(29, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason29);
            this.ArAbortReasons.Add(30, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason30);
            this.ArAbortReasons.Add(31, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason31);
            this.ArAbortReasons.Add(32, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason32);
            this.ArAbortReasons.Add(33, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason33);
            this.ArAbortReasons.Add(34, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason34);
            this.ArAbortReasons.Add(35, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason35);
            this.ArAbortReasons.Add(36, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason36);
            this.ArAbortReasons.Add(37, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason37);
            this.ArAbortReasons.Add(38, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason38);
            this.ArAbortReasons.Add(39, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason39);
            this.ArAbortReasons.Add(40, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason40);
            this.ArAbortReasons.Add(41, Resources.Msg_IoCheckerApplication_ArDecoder_AborReason41);
        }
    }
}
