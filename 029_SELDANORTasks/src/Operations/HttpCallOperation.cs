/*
 * Performs one configured HTTP call as a task operation. ReadConfiguration builds HttpCall from
 * the XML: the method, a URL and parameter values whose [Name] placeholders are filled from task
 * parameters, the IsServiceCall and SendAsObject flags, output-parameter definitions and an
 * assertion. Execute sends GET requests with a query string, and POST requests either as a form
 * through the shared WebClientEx or as JSON through HttpClient. The response text becomes both
 * Result and the report content. Exceptions are not caught here; they reach Execute's caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.HttpCallEntities;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using SELDANOR.Web;
using SELDANOR.Web.Extensions;

namespace SELDANOR.Tasks.Operations
{
    [OperationInfo(DisplayName = "HttpCall", IsShown = true)]
    public class HttpCallOperation : Operation
    {
        [Container]
        public HttpCall HttpCall;

        /// <summary>
        /// Static, so one WebClientEx is shared by every instance of this operation.
        /// </summary>
        private static WebClientEx client = new WebClientEx();
        private bool isServiceCall;
        private bool sendParametersAsObject;

        public HttpCallOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            // Without a configured HttpCall or Uri, Execute returns null instead of a result.
            if (HttpCall == null || HttpCall.Uri == null)
            {
                return null;
            }

            var operationResult = new HttpCallOperationResult();
            var uri = HttpCall.Uri.AbsoluteUri;

            //Execute Get call
            if (HttpCall.Method == RequestMethods.Get)
            {
                // For GET, parameters are turned into a query string and appended to the URI;
                // without parameters the URI is used unchanged.
                if (HttpCall.Parameters != null && HttpCall.Parameters.AllKeys.Any())
                {
                    var queryString = HttpCall.Parameters.ToQueryString();

                    uri = new Uri(uri).AddQueryString(queryString).ToString();
                }

                operationResult.Result = client.DownloadString(uri);
            }
            else  //Execute Post call
            {
                // Guarantees a non-null collection for UploadValues and for the JSON conversion.
                if (HttpCall.Parameters == null)
                {
                    HttpCall.Parameters = new NameValueCollection();
                }

                if (!isServiceCall) //If Webform
                {
                    // Form post. The response bytes are decoded with Encoding.Default, not the
                    // charset the response declares.
                    operationResult.Result = Encoding.Default.GetString(client.UploadValues(uri, HttpCall.Parameters));
                }
                else  //If calling Web Service using Json
                {
                    // Blocks on the async call through .Result until the service answers.
                    operationResult.Result = PostToService(uri).Result;
                }
            }

            operationResult.Report = new BaseOperationReport
            {
                Content = operationResult.Result
            };

            Result = operationResult;

            //If assertion is set
            if (Assert != null)
            {
                ProcessAssert(operationResult.Result);
            }

            this.SendMessage(operationResult.Result);

            return operationResult;
        }

        private async Task<string> PostToService(string url)
        {
            using (var httpClient = new HttpClient())
            {
                var json = ConvertParametersToJson();

                // Sets the process-wide ServicePointManager protocols before each post, which
                // affects every later connection in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = new HttpResponseMessage();

                // With SendAsObject, the JSON text is the request body. Otherwise
                // JsonMediaTypeFormatter serializes the string itself, so the body is a quoted,
                // escaped JSON string literal that contains the JSON.
                if (sendParametersAsObject)
                {
                    response = await httpClient.PostAsync(url, content);
                }
                else
                {
                    response = await httpClient.PostAsync(url, json, new JsonMediaTypeFormatter()
                    {
                        SerializerSettings = new JsonSerializerSettings()
                        {
                            Formatting = Newtonsoft.Json.Formatting.Indented
                        }
                    });
                }

                // A non-success status throws with the reason phrase. Only a successful post
                // returns the body.
                if (response.IsSuccessStatusCode)
                {
                    Log.Info("Post to service was successful.");
                }
                else
                {
                    throw new Exception("Post to service failed: "+response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
        }

        public override void ReadConfiguration()
        {
            // A fresh HttpCall each time, so rereading the configuration drops anything parsed
            // before.
            HttpCall = new HttpCall();

            //Get method attribute
            var httpCallNode = Configuration.SelectSingleNode("//HttpCall");

            if (httpCallNode != null)
            {
                var methodAttr = httpCallNode.Attributes["Method"];

                if (methodAttr != null)
                {
                    // Get is passed as the fallback value for the Method attribute.
                    HttpCall.Method = EnumUtil.ParseEnum(methodAttr.Value, RequestMethods.Get);
                }
            }

            //Parse Uri
            var urlNode = Configuration.SelectSingleNode("//HttpCall/Url");
            // A missing or blank Url throws, with the XPath as the parameter name.
            if (urlNode == null || String.IsNullOrWhiteSpace(urlNode.InnerText))
            {
                throw new ArgumentNullException("//HttpCall/Url");
            }

            var url = urlNode.InnerText;

            //Replace named parameters with corresponding values

            foreach (var item in Task.Parameters)
            {
                // A URL of ".../orders/[OrderId]" with OrderId = 42 becomes ".../orders/42".
                url = url.Replace("[" + item.Key + "]", item.Value.Value.ToString());
            }

            var uri = new Uri(url);

            HttpCall.Uri = uri;

            // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
            // for other text.
            isServiceCall = Configuration.SelectSingleNode("//IsServiceCall") != null ? Convert.ToBoolean(Configuration.SelectSingleNode("//IsServiceCall").InnerText) :
                    Configuration.SelectSingleNode("//HttpCall/IsServiceCall") != null ? Convert.ToBoolean(Configuration.SelectSingleNode("//HttpCall/IsServiceCall").InnerText) : false;
            HttpCall.IsServiceCall = isServiceCall;

            sendParametersAsObject = Configuration.SelectSingleNode("//SendAsObject") != null ? Convert.ToBoolean(Configuration.SelectSingleNode("//SendAsObject").InnerText) :
                    Configuration.SelectSingleNode("//HttpCall/SendAsObject") != null ? Convert.ToBoolean(Configuration.SelectSingleNode("//HttpCall/SendAsObject").InnerText) : false;
            HttpCall.SendAsObject = sendParametersAsObject;

            //Parse parameters
            var parametersNode = Configuration.SelectSingleNode("//HttpCall/Parameters");

            // Comment nodes and nodes without a Name attribute are skipped. Values get the same
            // [Name] placeholder replacement as the URL. Adding a name twice to a
            // NameValueCollection keeps both values, which the indexer joins with a comma.
            if (parametersNode != null && parametersNode.HasChildNodes)
            {
                if (HttpCall.Parameters == null)
                {
                    HttpCall.Parameters = new NameValueCollection();
                }

                foreach (XmlNode node in parametersNode.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Comment)
                    {
                        var attr = node.Attributes["Name"];

                        if (attr != null)
                        {
                            var value = node.InnerText;

                            foreach (var item in Task.Parameters)
                            {
                                value = value.Replace("[" + item.Key + "]", item.Value.Value.ToString());
                            }

                            HttpCall.Parameters.Add(attr.Value, value);
                        }
                    }
                }
            }

            // A Type of "xpath" (any case) builds an XPathOutputParameter from its XPath child and
            // optional Modifier list. Any other type stores the node's text. Dictionary.Add throws
            // on a repeated Name.
            var outputParametersNode = Configuration.SelectSingleNode("//HttpCall/OutputParameters");

            if (outputParametersNode != null && outputParametersNode.HasChildNodes)
            {
                if (HttpCall.OutputParameters == null)
                {
                    HttpCall.OutputParameters = new Dictionary<string, OutputParameter>();
                }

                foreach (XmlNode node in outputParametersNode.ChildNodes)
                {
                    var name = XmlHelper.GetAttributeValue(node, "Name");
                    var type = XmlHelper.GetAttributeValue(node, "Type");
                    if (type.Equals("xpath", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var xpathNode = node.SelectSingleNode("XPath");
                        var xpath = xpathNode != null ? xpathNode.InnerText : null;
                        var xpathParameter = new XPathOutputParameter(name, type, xpath);

                        var modifierNodes = node.SelectNodes("Modifiers/Modifier");
                        if (modifierNodes != null)
                        {
                            foreach (XmlNode modifierNode in modifierNodes)
                            {
                                if (xpathParameter.Modifiers == null)
                                {
                                    xpathParameter.Modifiers = new List<Modifier>();
                                }
                                xpathParameter.Modifiers.Add(new Modifier
                                {
                                    Type = XmlHelper.GetAttributeValue(modifierNode, "Type"),
                                    Value = modifierNode.InnerText
                                });
                            }
                        }
                        HttpCall.OutputParameters.Add(name, xpathParameter);
                    }
                    else
                    {
                        HttpCall.OutputParameters.Add(name, new OutputParameter(name, type, node.InnerText));
                    }
                }
            }

            // Only ExpectedResult under VerifyEquality is read into HttpCall.Assert.
            var assertNode = Configuration.SelectSingleNode("//Assert");

            if (assertNode != null)
            {
                HttpCall.Assert = new Assert();

                var verifyEqualityNode = assertNode.SelectSingleNode(".//VerifyEquality");

                if (verifyEqualityNode != null)
                {
                    HttpCall.Assert.VerifyEquality = new VerifyEquality();

                    var expectedResultNode = verifyEqualityNode.SelectSingleNode(".//ExpectedResult");

                    if (expectedResultNode != null)
                    {
                        HttpCall.Assert.VerifyEquality.ExpectedResult = expectedResultNode.InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the database operation, the response is compared as-is, without whitespace
        /// stripping.
        /// </summary>
        private void ProcessAssert(string actualResult)
        {
            Assert.ActualResult = actualResult;

            Assert = RunOperation.RunOperation.VerifyEquality(Assert);
        }

        /// <summary>
        /// Keys are quoted but values are inserted raw, so each value must already be a JSON
        /// literal. For example, a=1 and b=true give {"a":1,"b":true} before pretty printing. With
        /// no parameters it returns an empty string. The comma is skipped only after the last key
        /// in AllKeys.
        /// </summary>
        private string ConvertParametersToJson()
        {
            if (HttpCall.Parameters == null || HttpCall.Parameters.Count == 0)
            {
                return string.Empty;
            }

            var json_string = "{";

            foreach (string key in HttpCall.Parameters)
            {
                json_string += "\"" + key + "\":" + HttpCall.Parameters[key];
                if (key != HttpCall.Parameters.AllKeys.Last())
                {
                    json_string += ",";
                }
            }

            json_string += "}";

            json_string = JsonHelper.PrettyPrintJson(json_string);

            return json_string;
        }
    }
}
