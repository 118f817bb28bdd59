// Stand-in for the ORCID sign-in service and the UniProt FASTA service: a loopback HTTP program.
//   GET  /oauth/authorize?client_id=..&response_type=code&scope=/authenticate&redirect_uri=...
//        302 to redirect_uri?code=<fresh code>
//   POST /oauth/token (form: client_id, client_secret, grant_type=authorization_code, code, redirect_uri)
//        200 {"access_token","token_type":"bearer","name","orcid"} for an issued, unused code;
//        400 {"error":"invalid_grant"} otherwise
//   GET  /uniprotkb/{accession}.fasta
//        200 text/plain FASTA entry, or 404
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ServiceStandIn
{
    /// <summary>
    /// Serves the sign-in and FASTA stand-in endpoints on 127.0.0.1 until Ctrl+C.
    /// </summary>
    internal static class Program
    {
        private const string AuthorizePath = "/oauth/authorize";
        private const string TokenPath = "/oauth/token";
        private const string UniProtPrefix = "/uniprotkb/";
        private const string FastaSuffix = ".fasta";

        // Issued codes not yet exchanged; TryRemove makes each usable once.
        private static readonly ConcurrentDictionary<string, byte> _issuedCodes = new ConcurrentDictionary<string, byte>();

        private static Options _options;
        private static FastaStore _fasta;

        private static async Task<int> Main(string[] args)
        {
            try
            {
                _options = Options.Parse(args);
                _fasta = FastaStore.Load(_options.FastaPath);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine("Usage: ServiceStandIn [--port 5080] [--orcid 0000-0002-1825-0097] [--name \"Josiah Carberry\"] [--fasta sample.fasta]");
                return 2;
            }

            var baseAddress = "http://127.0.0.1:" + _options.Port + "/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(baseAddress);
            listener.Prefixes.Add("http://localhost:" + _options.Port + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException ex)
            {
                Console.Error.WriteLine("Cannot listen on " + baseAddress + ": " + ex.Message);
                return 1;
            }

            // Not disposed: ProcessExit may still cancel it after Main returns.
            var stopping = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopping.Cancel();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopping.Cancel();
            stopping.Token.Register(() => listener.Stop());

            Console.WriteLine("Listening on " + baseAddress);
            Console.WriteLine("  sign-in: " + baseAddress + "oauth/authorize, " + baseAddress + "oauth/token (ORCID " + _options.Orcid + ", " + _options.Name + ")");
            Console.WriteLine("  UniProt: " + baseAddress + "uniprotkb/{accession}.fasta (" + _fasta.Count + " entries from " + _options.FastaPath + ")");
            Console.WriteLine("Press Ctrl+C to stop.");

            while (!stopping.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (stopping.IsCancellationRequested)
                {
                    break;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => Handle(context));
            }

            Console.WriteLine("Stopped.");
            return 0;
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath;
                if (path == AuthorizePath)
                {
                    Authorize(request, response);
                }
                else if (path == TokenPath)
                {
                    Token(request, response);
                }
                else if (path.StartsWith(UniProtPrefix, StringComparison.Ordinal) && path.EndsWith(FastaSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    Fasta(request, response, path.Substring(UniProtPrefix.Length, path.Length - UniProtPrefix.Length - FastaSuffix.Length));
                }
                else
                {
                    WriteText(response, 404, "Not found: " + path + "\n");
                }

                Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + response.StatusCode);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " failed: " + ex.Message);
                try
                {
                    WriteText(response, 500, "Internal error\n");
                }
                catch (Exception)
                {
                    // The response may already be sent or the client gone.
                }
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Sends the browser straight back to redirect_uri with a fresh code; no sign-in page.
        /// </summary>
        private static void Authorize(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.HttpMethod != "GET")
            {
                WriteText(response, 405, "Use GET.\n");
                return;
            }

            // Only redirect_uri and response_type are checked here; client_id and scope are
            // ignored. ORCID, unlike this stub, rejects an unregistered client_id or a
            // redirect_uri that is not registered for that client.
            var redirectUri = request.QueryString["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri) || !Uri.TryCreate(redirectUri, UriKind.Absolute, out _))
            {
                WriteText(response, 400, "redirect_uri is missing or not an absolute address.\n");
                return;
            }

            var responseType = request.QueryString["response_type"];
            // A request without response_type passes here, whereas OAuth 2.0, which ORCID follows,
            // requires response_type=code.
            if (responseType != null && responseType != "code")
            {
                WriteText(response, 400, "Only response_type=code is supported.\n");
                return;
            }

            var code = NewCode();
            _issuedCodes[code] = 0;
            var location = redirectUri + (redirectUri.Contains('?') ? "&" : "?") + "code=" + Uri.EscapeDataString(code);
            response.StatusCode = 302;
            response.RedirectLocation = location;
            WriteText(response, 302, "Redirecting to " + location + "\n");
        }

        /// <summary>
        /// Exchanges an issued, unused code for the configured ORCID iD and name.
        /// </summary>
        private static void Token(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.HttpMethod != "POST")
            {
                WriteJson(response, 405, new Dictionary<string, string> { ["error"] = "invalid_request" });
                return;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            // Only grant_type and code are read from the form; client_id, client_secret and
            // redirect_uri go unchecked. ORCID instead rejects a token request whose client
            // credentials or redirect_uri don't match the ones used for the code.
            var form = HttpUtility.ParseQueryString(body);
            if (form["grant_type"] != "authorization_code")
            {
                WriteJson(response, 400, new Dictionary<string, string> { ["error"] = "unsupported_grant_type" });
                return;
            }

            var code = form["code"];
            if (string.IsNullOrEmpty(code) || !_issuedCodes.TryRemove(code, out _))
            {
                WriteJson(response, 400, new Dictionary<string, string> { ["error"] = "invalid_grant" });
                return;
            }

            // The success body has only these four fields; ORCID's token response also carries
            // refresh_token, expires_in and scope.
            WriteJson
                (
                    response,
                    200,
                    new Dictionary<string, string>
                    {
                        ["access_token"] = Guid.NewGuid().ToString(),
                        ["token_type"] = "bearer",
                        ["name"] = _options.Name,
                        ["orcid"] = _options.Orcid
                    }
                );
        }

        private static void Fasta(HttpListenerRequest request, HttpListenerResponse response, string accession)
        {
            if (request.HttpMethod != "GET")
            {
                WriteText(response, 405, "Use GET.\n");
                return;
            }

            var entry = _fasta.Find(Uri.UnescapeDataString(accession));
            if (entry == null)
            {
                WriteText(response, 404, "No entry for accession " + accession + "\n");
                return;
            }

            WriteText(response, 200, entry);
        }

        /// <summary>
        /// A six-character code of upper-case letters and digits.
        /// </summary>
        private static string NewCode()
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var chars = new char[6];
            for (var i = 0; i < chars.Length; i++)
            {
                chars[i] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
            }

            return new string(chars);
        }

        private static void WriteText(HttpListenerResponse response, int status, string text)
        {
            Write(response, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void WriteJson(HttpListenerResponse response, int status, Dictionary<string, string> values)
        {
            Write(response, status, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(values));
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
