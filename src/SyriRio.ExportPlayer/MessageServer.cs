using System;
using System.IO;
using System.IO.Pipes;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The receiving end of the single-instance hand-off: a second launch writes its export path
    /// to the pipe and exits, and the path is passed to the owner on its own thread.
    /// </summary>
    public static class MessageServer
    {
        public static string PipeName { get; set; }

        public static ShellView Owner { get; set; }

        public static Invoker OwnerInvoker { get; set; }

        /// <summary>
        /// The thread start of the server: it serves one launch after another until the process
        /// ends. If the pipe cannot be made, the error is logged and the server stops.
        /// </summary>
        public static void CreatePipeServer()
        {
            var log = typeof(MessageServer).Log();

            try
            {
                while (true)
                {
                    string request;
                    using (var server = new NamedPipeServerStream(PipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();

                        // The client disposes its writer when done, so the text ends at EOF.
                        using (var reader = new StreamReader(server))
                        {
                            request = reader.ReadToEnd();
                        }
                    }

                    log.Info($"Received a player request: '{request}'.");

                    // A launch without an export sends empty text, which must not clear the
                    // export that is open.
                    if (string.IsNullOrWhiteSpace(request))
                    {
                        continue;
                    }

                    OwnerInvoker.Invoke(() => Owner.NewPlayerFileRequest(request));
                }
            }
            catch (Exception exception)
            {
                log.Error(exception, $"The player request pipe {PipeName} stopped.");
            }
        }
    }
}
