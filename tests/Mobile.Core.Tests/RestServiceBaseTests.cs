/*
 * Runs RestServiceBase against a one-shot HttpListener on a free loopback port. Each test starts
 * Serve without awaiting it and makes the client call. It then awaits Serve to get the
 * Authorization header and the body the server received, and checks the client's Status,
 * IsSuccess, result and error messages. The last test points the client at a port with no
 * listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Mobile.Core.Services;
using Newtonsoft.Json;
using Xunit;

namespace Mobile.Core.Tests;

/// <summary>
/// Le client REST contre un petit serveur HTTP local (127.0.0.1) qui répond à une requête.
/// </summary>
public class RestServiceBaseTests
{
    public class Note
    {
        [JsonProperty("t")]
        public string Title { get; set; }
    }

    /// <summary>
    /// Binding to port 0 lets the system choose a free port, which is read back and released for
    /// the test to use.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Répond une fois avec status et body ; renvoie ce que le serveur a reçu.
    /// </summary>
    private static async Task<(string Authorization, string Body)> Serve(HttpListener listener, HttpStatusCode status, string body)
    {
        var context = await listener.GetContextAsync();
        using var reader = new StreamReader(context.Request.InputStream);
        // Read before the response is written; a request without the header yields null here.
        var received = (context.Request.Headers["Authorization"], await reader.ReadToEndAsync());
        context.Response.StatusCode = (int)status;
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync(bytes);
        // Closing the response ends it so the client's pending call can complete.
        context.Response.Close();
        return received;
    }

    private static HttpListener Listen(out string baseUrl)
    {
        baseUrl = $"http://127.0.0.1:{FreePort()}/";
        var listener = new HttpListener();
        // HttpListener prefixes must end with a slash, which the trailing / in baseUrl provides.
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        return listener;
    }

    [Fact]
    public async Task PostJsonSendsTheModelWithTheTokenAndReadsTheJsonAnswer()
    {
        using var listener = Listen(out var baseUrl);
        var client = new RestServiceBase(baseUrl, () => "tok", () => 7);

        // Not awaited yet: the client call below has to run while Serve waits for its request.
        var server = Serve(listener, HttpStatusCode.OK, "{\"t\":\"Réponse\"}");
        var result = await client.PostJson<Note>("/api/Note", new Note { Title = "Séance" });
        var (authorization, body) = await server;

        Assert.True(client.IsSuccess);
        Assert.Equal(HttpStatusCode.OK, client.Status);
        Assert.Equal("Réponse", result.Title);
        Assert.Equal("Bearer tok", authorization);
        // The JsonProperty name "t" applies both when the request is serialized and when the
        // answer is read.
        Assert.Equal("{\"t\":\"Séance\"}", body);
    }

    [Fact]
    public async Task AnonymousCallSendsNoToken()
    {
        using var listener = Listen(out var baseUrl);
        var client = new RestServiceBase(baseUrl, () => "tok", () => 7);

        var server = Serve(listener, HttpStatusCode.OK, "[]");
        // The false argument leaves the Authorization header out even though a token is available.
        await client.Get<List<Note>>("/api/Tutorials", false);

        Assert.Null((await server).Authorization);
    }

    [Fact]
    public async Task ErrorBodyGivesTheErrorMessages()
    {
        using var listener = Listen(out var baseUrl);
        var client = new RestServiceBase(baseUrl, () => null, () => 0);

        var server = Serve(listener, HttpStatusCode.PreconditionFailed,
            "{\"Message\":\"Compte invalide\",\"Messages\":[{\"Message\":\"Email déjà utilisé\",\"MessageType\":9},{\"Message\":\"Mot de passe trop court\",\"MessageType\":9}]}");
        var result = await client.PostJson<object>("/api/account", new Note(), false);
        await server;

        Assert.Null(result);
        Assert.False(client.IsSuccess);
        Assert.Equal(HttpStatusCode.PreconditionFailed, client.Status);
        // GetErrorMessages returns the entries of Messages, not the top-level Message;
        // GetErrorMessage joins them with Environment.NewLine.
        Assert.Equal(["Email déjà utilisé", "Mot de passe trop court"], client.GetErrorMessages().Select(x => x.Message));
        Assert.Equal("Email déjà utilisé" + Environment.NewLine + "Mot de passe trop court", client.GetErrorMessage());
    }

    [Fact]
    public async Task RefusedConnectionGives503()
    {
        // FreePort released the port and nothing listens on it, so the connection is refused; the
        // client reports this as 503 with a null result and a message.
        var client = new RestServiceBase($"http://127.0.0.1:{FreePort()}/", () => null, () => 0);

        var result = await client.Get<Note>("/api/Version", false);

        Assert.Null(result);
        Assert.False(client.IsSuccess);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, client.Status);
        Assert.False(string.IsNullOrEmpty(client.GetErrorMessage()));
    }
}
