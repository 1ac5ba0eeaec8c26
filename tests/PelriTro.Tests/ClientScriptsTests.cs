/*
 * Checks the generated client-side JavaScript by running it in Node. Each helper's script tag is
 * stripped to its body and joined with a fake window object that logs calls. The text that node -p
 * prints is then compared with the expected result.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;
using Scripts = PelriTro.ClientScripts.ClientScripts;

namespace PelriTro.Tests
{
    public class ClientScriptsTests
    {
        private static string Node(string script)
        {
            // The script goes on the command line inside double quotes, so its own double quotes
            // are escaped; node -p prints the value of the last expression, which is read back
            // trimmed, and node must be on the PATH.
            ProcessStartInfo node = new ProcessStartInfo("node", "-p \"" + script.Replace("\"", "\\\"") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(node))
                return process.StandardOutput.ReadToEnd().Trim();
        }

        private static string Js(string tag)
        {
            // The pattern is anchored at both ends and runs in Singleline mode, so output with
            // anything around one script element, or with no element, fails the assertion.
            Match match = Regex.Match(tag, "^<script type=\"text/javascript\">(.*)</script>$", RegexOptions.Singleline);
            Assert.True(match.Success);
            return match.Groups[1].Value;
        }

        [Fact]
        public void SnippetsOpenResizeCloseAndValidate()
        {
            // The window methods only push to log, so the last expression shows the order of calls
            // followed by the URL the resize snippet set on location.href.
            string janela = "var log = []; var window = { location: {}, open: function () { log.push('open ' + [].join.call(arguments, '; ')); }," +
                " resizeTo: function (w, h) { log.push('resize ' + w + 'x' + h); }, close: function () { log.push('close'); }," +
                " focus: function () { log.push('focus'); } };";
            Assert.Equal("resize 400x300,open Item.aspx; _blank; width=400,height=300,resizable=yes,scrollbars=yes," +
                "open Busca.aspx; busca; modal=yes,width=200,height=100,close,focus,open A.aspx; a; width=1,height=2,resizable=yes,scrollbars=yes,Pedido.aspx",
                Node(janela + Js(Scripts.ResizeWindow("400", "300", "Pedido.aspx")) + Js(Scripts.WindowOpen("400", "300", "Item.aspx")) +
                    Js(Scripts.WindowOpenModal("200", "100", "Busca.aspx", "busca")) + Js(Scripts.FechaJanela()) + Js(Scripts.FocusJanela()) +
                    Js(Scripts.fWindowOpen()) + " fWindowOpen('A.aspx', 'a', 1, 2); log.concat(window.location.href).join()"));
            // Two valid numbers, each also given with its last check digit changed, then a value
            // too short to be either kind, which must give false.
            Assert.Equal("true,false,true,false,false", Node(Js(Scripts.ValidCnpjCpf()) +
                " ['529.982.247-25', '529.982.247-24', '11.222.333/0001-81', '11.222.333/0001-80', '123'].map(function (v) { return validCnpjCpf({ value: v }); }).join()"));
        }
    }
}
