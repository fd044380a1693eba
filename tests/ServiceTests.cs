/*
 * Integration tests that post to a running DownloadOmni host, read the newest ServiceLog rows
 * through DAL.Open, and call Service1.IssueApi directly. They need the baseAddress and endpoint
 * app settings and a reachable database. They also need a back end that serves document indexes
 * 1001 and 1002 but not 9999.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using MySqlConnector;
using Newtonsoft.Json;
using Xunit;

namespace DownloadOmni.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Builds the one-item request by string concatenation, so the index must not contain
        /// quotes or backslashes. It returns only the first response item, and UploadString throws
        /// WebException on a non-success status.
        /// </summary>
        private static DownloadResponse Download(string index)
        {
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            string json = client.UploadString(ConfigurationManager.AppSettings["baseAddress"] + "/DownloadOmnni", "{\"DownloadRequest\":[{\"OmniDocImageIndex\":\"" + index + "\"}]}");
            return JsonConvert.DeserializeObject<RespStruct>(json).DownloadResponse[0];
        }

        [Fact]
        public void DownloadReturnsTheDocumentsNameAndBytes()
        {
            DownloadResponse response = Download("1002");
            Assert.Equal("1002", response.OmniDocImageIndex);
            Assert.Equal("pixel.gif", response.FileName);
            // Four levels up from the test output directory reaches the folder holding stubs/docs,
            // whose 1002_pixel.gif is the expected content.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "docs", "1002_pixel.gif");
            Assert.Equal(File.ReadAllBytes(file), response.ByteArray);
            // An index the back end does not know comes back as HTTP 502 Bad Gateway.
            WebException error = Assert.Throws<WebException>(() => Download("9999"));
            Assert.Equal(HttpStatusCode.BadGateway, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void DownloadIsLoggedWithoutBytesOrPassword()
        {
            Download("1001");
            // The two newest rows are read in descending Id order. The first is the back-end call
            // logged under the endpoint URI; the second is the client's own request and response
            // to the service.
            using (MySqlConnection connection = DAL.Open())
            using (MySqlDataReader reader = new MySqlCommand("SELECT RequestUri, RequestMessage, ResMessage FROM ServiceLog ORDER BY Id DESC LIMIT 2", connection).ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(ConfigurationManager.AppSettings["endpoint"], reader.GetString(0));
                NGOGetDocumentBDO documentRequest = JsonConvert.DeserializeObject<OmniDocReq>(reader.GetString(1)).NGOGetDocumentBDO;
                Assert.Equal("1001", documentRequest.docIndex);
                Assert.Equal("****", documentRequest.userPassword);
                NGOGetDocumentBDOResponse documentResponse = JsonConvert.DeserializeObject<OmniDocResp>(reader.GetString(2)).NGOGetDocumentBDOResponse;
                Assert.Equal("hello.txt", documentResponse.documentName);
                // Document bytes are dropped from the logged back-end response, as they are from
                // the client response below.
                Assert.Null(documentResponse.docContent);
                Assert.True(reader.Read());
                Assert.Equal("1001", JsonConvert.DeserializeObject<ReqStruct>(reader.GetString(1)).DownloadRequest[0].OmniDocImageIndex);
                DownloadResponse response = JsonConvert.DeserializeObject<RespStruct>(reader.GetString(2)).DownloadResponse[0];
                Assert.Equal("hello.txt", response.FileName);
                Assert.Null(response.ByteArray);
            }
        }

        [Fact]
        public void IssueApiReturnsTheAnswerOrTheError()
        {
            Service1 service = new Service1();
            string responseJson = string.Empty;
            // On success it returns true and fills responseJson with the back end's answer.
            Assert.True(service.IssueApi("{\"NGOGetDocumentBDO\":{\"docIndex\":\"1001\"}}", ref responseJson, ConfigurationManager.AppSettings["endpoint"]));
            Assert.Equal("hello.txt", JsonConvert.DeserializeObject<OmniDocResp>(responseJson).NGOGetDocumentBDOResponse.documentName);
            // Port 1 on loopback should refuse the connection. IssueApi then returns false and
            // leaves error text in responseJson rather than a response object.
            Assert.False(service.IssueApi("{}", ref responseJson, "http://127.0.0.1:1/"));
            Assert.NotEmpty(responseJson);
            Assert.DoesNotContain("NGOGetDocumentBDOResponse", responseJson);
        }
    }
}
