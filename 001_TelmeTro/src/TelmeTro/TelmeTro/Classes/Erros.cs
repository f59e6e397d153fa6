/*
 * Keeps one shared error message: SetErro overwrites it, GetErro reads it, and it starts empty.
 */
namespace TelmeTro.Classes
{
    public class Erros
    {
        private static string Erro { get; set; } = "";

        public static string GetErro()
        {
            return Erro;
        }

        public static void SetErro(string pErro)
        {
            Erro = pErro;
        }
    }
}
