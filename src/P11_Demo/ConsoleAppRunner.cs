/*
 * Runs an external program with no window, captures both output streams and deserializes the text
 * as JSON into T. Output is read asynchronously while the call waits for exit. On timeout the
 * process is killed and a TimeoutException is thrown. Malformed JSON raises an exception that
 * carries the raw text.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace P11_Demo
{
    /// <summary>
    /// Thin wrapper that calls another exe and parses JSON it prints  to stdout
    /// </summary>
    public class ConsoleAppRunner
    {
        public async Task<T> RunAsync<T>(
            string exePath,
            string arguments,
            int timeoutMs = 60000)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = exePath,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            var process = new Process { StartInfo = startInfo };
            process.Start();

            // Both streams start draining before the wait, so a child that fills a pipe buffer
            // cannot block on a write while this method waits for it to exit.
            Task<string> stdoutTask = process.StandardOutput.ReadToEndAsync();
            Task<string> stderrTask = process.StandardError.ReadToEndAsync();

            if (!process.WaitForExit(timeoutMs))
            {
                try { process.Kill(); } catch { /* ignore */ }
                process.Dispose();
                throw new TimeoutException($"{exePath} timeout");
            }

            string stdout = await stdoutTask;
            string stderr = await stderrTask;
            process.Dispose();
            // If stdout is empty or whitespace, stderr is parsed instead, so an error report
            // printed there is still read.
            string json = string.IsNullOrWhiteSpace(stdout) ? stderr : stdout;


           try
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException)
        {
            throw new Exception($"Invalid JSON from {exePath}:\n{json}");
        }

        }
    }
}
