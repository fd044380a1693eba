/*
 * Exposes a JSON POST operation that fetches one document from an external document service and
 * returns its name and content. GetData logs the incoming request, builds an outbound request from
 * the first requested image index, logs that too, and sends it through IssueApi. On success it
 * logs trimmed copies of both responses against the two log ids; on failure it sets an HTTP 502
 * and returns null.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Collections;
using System.Configuration;

namespace DownloadOmni
{
    [ServiceContract]
    public interface IService1
    {
        /// <summary>
        /// Bound to POST at /DownloadOmnni; both request and response bodies are JSON.
        /// </summary>
        [OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST",
    UriTemplate = "/DownloadOmnni",
    RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json,
    ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        RespStruct GetData(ReqStruct value);
    }
    public class Service1 : IService1
    {
        public RespStruct GetData(ReqStruct req)
        {
            DAL dal = new DAL();
            Hashtable param = new Hashtable();
            param.Clear();
            param.Add("@RequestUri", "https://esbsit.example/DownloadOmni/Service1.svc/DownloadOmnni");
            param.Add("@RequestMessage", JsonConvert.SerializeObject(req, Newtonsoft.Json.Formatting.Indented));
            // The int returned is kept as the id of the inbound log row and is passed as @Id when
            // that row gets its response at the end.
            int requestLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", param);
            OmniDocReq omniDocSearch = new OmniDocReq();
            NGOGetDocumentBDO nGOGetDocumentBDO = new NGOGetDocumentBDO();
            // Only the first DownloadRequest entry is read, so extra entries are ignored, and an
            // empty list throws here before any outbound call.
            nGOGetDocumentBDO.docIndex = req.DownloadRequest[0]?.OmniDocImageIndex;
            nGOGetDocumentBDO.cabinetName = "cabinet_uat";
            nGOGetDocumentBDO.locale = "en_US";
            nGOGetDocumentBDO.userName = "<USERNAME>";
            nGOGetDocumentBDO.userPassword = "<PASSWORD>";
            nGOGetDocumentBDO.authTokenType = string.Empty;
            nGOGetDocumentBDO.versionNo = string.Empty;
            nGOGetDocumentBDO.userDBId = string.Empty;
            nGOGetDocumentBDO.passAlgoType = string.Empty;
            nGOGetDocumentBDO.encrFlag = string.Empty;
            nGOGetDocumentBDO.authToken = string.Empty;
            omniDocSearch.NGOGetDocumentBDO = new NGOGetDocumentBDO();
            omniDocSearch.NGOGetDocumentBDO = nGOGetDocumentBDO;

            // This serialization is taken before the password is masked, so the outbound request
            // carries the real password.
            string requestjson = JsonConvert.SerializeObject(omniDocSearch, Newtonsoft.Json.Formatting.Indented);
            // The masked copy is serialized right after, so the log shows asterisks. Both
            // serializations read the same object, so swapping their order would send the masked
            // password.
            nGOGetDocumentBDO.userPassword = "****";
            string requestLogJson = JsonConvert.SerializeObject(omniDocSearch, Newtonsoft.Json.Formatting.Indented);

            string endpoint = ConfigurationManager.AppSettings["endpoint"];
            param.Clear();
            param.Add("@RequestUri", endpoint);
            param.Add("@RequestMessage", requestLogJson);
            // A second log row for the outbound call; its id is updated with the trimmed response
            // below.
            int omniDocLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", param);
            string responseJson = string.Empty;
            // On failure, responseJson holds the exception message, which becomes the status
            // description. Neither log row receives a response in this path.
            if (!IssueApi(requestjson, ref responseJson, endpoint))
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadGateway;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = responseJson;
                return null;
            }
            OmniDocResp omnidocResp = new OmniDocResp();
            omnidocResp.NGOGetDocumentBDOResponse = new NGOGetDocumentBDOResponse();
            omnidocResp = JsonConvert.DeserializeObject<OmniDocResp>(responseJson);

            OmniDocResp omnidocRespLog = new OmniDocResp();
            omnidocRespLog.NGOGetDocumentBDOResponse = new NGOGetDocumentBDOResponse();
            omnidocRespLog.NGOGetDocumentBDOResponse.documentName = omnidocResp.NGOGetDocumentBDOResponse.documentName;
            // docContent is left out so the log row keeps only document metadata, not the document
            // bytes.
            omnidocRespLog.NGOGetDocumentBDOResponse.docContent = null;
            omnidocRespLog.NGOGetDocumentBDOResponse.documentType = omnidocResp.NGOGetDocumentBDOResponse.documentType;
            omnidocRespLog.NGOGetDocumentBDOResponse.createdByAppName = omnidocResp.NGOGetDocumentBDOResponse.createdByAppName;
            omnidocRespLog.NGOGetDocumentBDOResponse.documentSize = omnidocResp.NGOGetDocumentBDOResponse.documentSize;
            string responseMessageJson = JsonConvert.SerializeObject(omnidocRespLog);
            param.Clear();
            param.Add("@Id", omniDocLogId);
            param.Add("@ResMessage", responseMessageJson);
            dal.execute_sprc("SP_UpdateLogs", param);

            RespStruct respStruct = new RespStruct();
            respStruct.DownloadResponse = new List<DownloadResponse>();
            DownloadResponse downloadResp = new DownloadResponse();
            respStruct.DownloadResponse.Add(downloadResp);

            // Only one DownloadResponse is ever returned, matching the single index that was
            // requested.
            downloadResp.GlobalId = "";
            downloadResp.OmniDocImageIndex = req.DownloadRequest[0].OmniDocImageIndex;
            downloadResp.FileName = omnidocResp.NGOGetDocumentBDOResponse.documentName;
            downloadResp.ByteArray = omnidocResp.NGOGetDocumentBDOResponse.docContent;


            // A second copy without ByteArray is built so the inbound log row records the reply
            // without the file content.
            RespStruct respStructLog = new RespStruct();
            DownloadResponse downloadRespLog = new DownloadResponse();
            respStructLog.DownloadResponse = new List<DownloadResponse> { downloadRespLog  };
            downloadRespLog.GlobalId = "";
            downloadRespLog.OmniDocImageIndex = req.DownloadRequest[0].OmniDocImageIndex;
            downloadRespLog.FileName = omnidocResp.NGOGetDocumentBDOResponse.documentName;
            responseMessageJson = JsonConvert.SerializeObject(respStructLog);
            param.Clear();
            param.Add("@Id", requestLogId);
            param.Add("@ResMessage", responseMessageJson);
            dal.execute_sprc("SP_UpdateLogs", param);
            return respStruct;
        }

        /// <summary>
        /// Returns true with the body in responseJson, or false with an exception message in it.
        /// Any exception, including the WebException thrown for an error HTTP status, ends up in
        /// the catch.
        /// </summary>
        public bool IssueApi(string requestJson, ref string responseJson, string endpoint)
        {
            try
            {

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(endpoint);
                httpWebRequest.Method = "POST";
                // A null proxy sends the call straight to the endpoint instead of through any
                // default proxy.
                httpWebRequest.Proxy = null;
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.ContentType = "application/json";
                // ContentLength must equal the UTF-8 byte count written below, not the character
                // count, or the request is cut short or left waiting.
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(requestJson);
                // 300000 ms is a five-minute limit for this call.
                httpWebRequest.Timeout = 300000;

                using (var stream = httpWebRequest.GetRequestStream())
                {
                    if (stream == null)
                    {
                        return false;
                    }

                    byte[] bytes = Encoding.UTF8.GetBytes(requestJson);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }

                HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var sr = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                responseJson = sr.ReadToEnd();
                webResponse.Close();
                return true;
            }
            catch (Exception ex)
            {
                responseJson = ex.Message;
                return false;
            }
        }
    }
}
