/*
 * Builds snippets of browser JavaScript as strings for a page to write into its output, each
 * wrapped in a script element by TagScript. Arguments are joined into the script text exactly as
 * given, so sizes must be numeric text and page and window names must hold no single quote. Most
 * methods emit statements that run where the tag lands; ValidCnpjCpf and fWindowOpen emit function
 * definitions for later page script to call.
 */
namespace PelriTro.ClientScripts
{
    /// <summary>
    /// Descrição resumida de ClientScripts.
    /// </summary>
    public class ClientScripts
    {
        /// <summary>
        /// Adds no escaping, and every other method ends here.
        /// </summary>
        public static string TagScript(string texto)
        {
            return "<script type=\"text/javascript\">" + texto + "</script>";
        }

        public static string ResizeWindow(string pWidth, string pHeight, string Page)
        {
            // Resizes first, then sets location.href, which loads Page into the same window;
            // ResizeWindow("800", "600", "a.aspx") yields window.resizeTo(800, 600);
            // window.location.href = 'a.aspx';.
            return TagScript("window.resizeTo(" + pWidth + ", " + pHeight + "); window.location.href = '" + Page + "';");
        }

        /// <summary>
        /// Non-digits are stripped first, so masked input counts only its digits, and the second
        /// check digit is computed over the base with the first already appended. A remainder below
        /// 2 gives digit 0, otherwise 11 minus it: a weighted sum of 25 leaves 3 and gives 8.
        /// </summary>
        public static string ValidCnpjCpf()
        {
            // validCnpjCpf(campo): true when the field holds a CPF (11 digits) or a CNPJ (14 digits)
            // whose two check digits are right (modulo 11, weights 2 to 9 for CNPJ, growing for CPF).
            return TagScript(
                "function digitoMod11(numero, limite) { var soma = 0, peso = 2;" +
                " for (var i = numero.length - 1; i >= 0; i--) { soma += parseInt(numero.charAt(i), 10) * peso; peso = peso == limite ? 2 : peso + 1; }" +
                " var resto = soma % 11; return resto < 2 ? 0 : 11 - resto; }" +
                "function validCnpjCpf(campo) { var numero = campo.value.replace(/\\D/g, '');" +
                " if (numero.length != 11 && numero.length != 14) return false;" +
                " var limite = numero.length == 11 ? 11 : 9, base = numero.substring(0, numero.length - 2);" +
                " base += digitoMod11(base, limite); base += digitoMod11(base, limite);" +
                " return base == numero; }");
        }

        public static string WindowOpen(string pWidth, string pHeight, string Page)
        {
            // Passes "_blank", so every call opens a new window.
            return WindowOpen(pWidth, pHeight, Page, "_blank");
        }
        public static string WindowOpen(string pWidth, string pHeight, string Page, string Name)
        {
            return TagScript("window.open('" + Page + "', '" + Name + "', 'width=" + pWidth + ",height=" + pHeight + ",resizable=yes,scrollbars=yes');");
        }

        public static string WindowOpenModal(string pWidth, string pHeight, string Page, string Name)
        {
            // Where showModalDialog is absent, falls back to window.open with the same page, name
            // and size; dialog sizes carry a px unit, while window.open features take bare
            // numbers.
            return TagScript("window.showModalDialog ? window.showModalDialog('" + Page + "', '" + Name + "', 'dialogWidth:" + pWidth +
                "px;dialogHeight:" + pHeight + "px') : window.open('" + Page + "', '" + Name + "', 'modal=yes,width=" + pWidth + ",height=" + pHeight + "');");
        }

        public static string fWindowOpen()
        {
            // The emitted function returns the window reference from window.open to its caller.
            return TagScript("function fWindowOpen(pagina, nome, largura, altura) { return window.open(pagina, nome," +
                " 'width=' + largura + ',height=' + altura + ',resizable=yes,scrollbars=yes'); }");
        }

        public static string FechaJanela()
        {
            return TagScript("window.close();");
        }

        public static string FocusJanela()
        {
            return TagScript("window.focus();");
        }
    }
}
