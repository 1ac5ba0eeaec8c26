/*
 * Holds one customer record as a plain mutable object: each public property reads and writes one
 * private field with no checks, formatting or conversion. Nothing is filled in on construction, so
 * strings start null, ID starts as Guid.Empty and the nullable members start null until set. Each
 * phone number is kept as two strings, Ddd with Telefone and DddCelular with Celular, and nothing
 * here joins or checks them.
 */
namespace PelriTro.Common
{
    using Newtonsoft.Json;
    using System;
    using PelriTro.Data;

    public class ClienteFidelidade
    {
        /// <summary>
        /// Guid.Empty until a caller sets ID; the class never generates a value.
        /// </summary>
        private Guid codigoWeb;

        private string codCliente;

        private string clienteVarejo;

        private string filial;

        private string tipoVarejo;

        private string endereco;

        private string bairro;

        /// <summary>
        /// Nullable, so besides true and false it has a third state, null, for a record where this
        /// was never set.
        /// </summary>
        private bool? pfPj;

        private string cidade;

        private string cep;

        /// <summary>
        /// Null when unknown; a set value keeps whatever DateTimeKind the caller gave it.
        /// </summary>
        private DateTime? cadastramento;

        /// <summary>
        /// Null when unknown, like cadastramento.
        /// </summary>
        private DateTime? aniversario;

        /// <summary>
        /// Paired with telefone; the two are stored apart.
        /// </summary>
        private string ddd;

        /// <summary>
        /// Paired with celular, as ddd is with telefone.
        /// </summary>
        private string dddCelular;

        private string sexo;

        private string numero;

        private string telefone;

        private string uf;

        private string pais;

        /// <summary>
        /// Stored exactly as given; no digit or length check happens here.
        /// </summary>
        private string cpf;

        private string celular;

        private string email;

        /// <summary>
        /// Exposes codigoWeb under a different name.
        /// </summary>
        public Guid ID
        {
            get { return codigoWeb; }
            set { codigoWeb = value; }
        }

        /// <summary>
        /// Exposes codCliente under a different name.
        /// </summary>
        public string CodigoCliente
        {
            get { return codCliente; }
            set { codCliente = value; }
        }

        public string ClienteVarejo
        {
            get { return clienteVarejo; }
            set { clienteVarejo = value; }
        }

        public string Filial
        {
            get { return filial; }
            set { filial = value; }
        }

        public string TipoVarejo
        {
            get { return tipoVarejo; }
            set { tipoVarejo = value; }
        }

        public string Endereco
        {
            get { return endereco; }
            set { endereco = value; }
        }

        public string Bairro
        {
            get { return bairro; }
            set { bairro = value; }
        }

        public bool? PfPj
        {
            get { return pfPj; }
            set { pfPj = value; }
        }

        public string Cidade
        {
            get { return cidade; }
            set { cidade = value; }
        }

        public string Cep
        {
            get { return cep; }
            set { cep = value; }
        }

        public DateTime? Cadastramento
        {
            get { return cadastramento; }
            set { cadastramento = value; }
        }

        public DateTime? Aniversario
        {
            get { return aniversario; }
            set { aniversario = value; }
        }

        public string Ddd
        {
            get { return ddd; }
            set { ddd = value; }
        }

        public string DddCelular
        {
            get { return dddCelular; }
            set { dddCelular = value; }
        }

        public string Sexo
        {
            get { return sexo; }
            set { sexo = value; }
        }

        public string Numero
        {
            get { return numero; }
            set { numero = value; }
        }

        public string Telefone
        {
            get { return telefone; }
            set { telefone = value; }
        }

        public string Uf
        {
            get { return uf; }
            set { uf = value; }
        }

        public string Pais
        {
            get { return pais; }
            set { pais = value; }
        }

        public string CPF
        {
            get { return cpf; }
            set { cpf = value; }
        }

        public string Celular
        {
            get { return celular; }
            set { celular = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

    }

}
