/*
 * Names request kinds as a nested enum with explicit integer values 0 through 10.
 */
namespace TelmeTro.Classes
{
    class TiposRequisicoes
    {
        public enum Requisicoes
        {
            /// <summary>
            /// Explicit numbers keep each value unchanged if the members are reordered.
            /// </summary>
            GetListaVendedores = 0,
            GetListaGrupos = 1,
            GetListaDeMesas = 2,
            GetItensMesa = 3,
            InsertVariosItensMesa = 4,
            InsertItensMesa = 5,
            Login = 6,
            GetListaProdutos = 7,
            GetImagemProd = 8,
            GetExistImagem = 9, 
            Configuracao = 10
        }
    }
}
