/*
 * Defines the JSON shapes the service exchanges. ReqStruct and RespStruct carry lists of download
 * requests and results, while OmniDocReq and OmniDocResp wrap the NGOGetDocumentBDO call and its
 * answer. Property names become JSON keys, so renaming one changes the wire format.
 */
using System.Collections.Generic;

namespace DownloadOmni
{
    public class ReqStruct
    {
        public List<DownloadRequest> DownloadRequest { get; set; }
    }

    public class DownloadRequest
    {
        public string OmniDocImageIndex { get; set; }
    }

    public class RespStruct
    {
        public List<DownloadResponse> DownloadResponse { get; set; }
    }

    public class DownloadResponse
    {
        public string GlobalId { get; set; }
        public string OmniDocImageIndex { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes byte[] as a base64 string; the tests expect this to be null in
        /// the logged copy.
        /// </summary>
        public byte[] ByteArray { get; set; }
    }

    public class OmniDocReq
    {
        public NGOGetDocumentBDO NGOGetDocumentBDO { get; set; }
    }

    public class NGOGetDocumentBDO
    {
        public string docIndex { get; set; }
        public string cabinetName { get; set; }
        public string locale { get; set; }
        public string userName { get; set; }
        /// <summary>
        /// The tests expect this to be stored as **** in the logged request JSON.
        /// </summary>
        public string userPassword { get; set; }
        public string authTokenType { get; set; }
        public string versionNo { get; set; }
        public string userDBId { get; set; }
        public string passAlgoType { get; set; }
        public string encrFlag { get; set; }
        public string authToken { get; set; }
    }

    public class OmniDocResp
    {
        public NGOGetDocumentBDOResponse NGOGetDocumentBDOResponse { get; set; }
    }

    public class NGOGetDocumentBDOResponse
    {
        public string documentName { get; set; }
        public string documentType { get; set; }
        public string createdByAppName { get; set; }
        /// <summary>
        /// Held as a string rather than a number, exactly as it appears in the JSON.
        /// </summary>
        public string documentSize { get; set; }
        public byte[] docContent { get; set; }
    }
}
