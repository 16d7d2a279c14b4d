/*
 * SERT XORs each character of e with s and returns the result, or null when its caller is in
 * another assembly.
 */
using System.Reflection;
using System.Text;

class Module1
{
    public static string SERT(string e,int s)
    {
        if (Assembly.GetExecutingAssembly().FullName != Assembly.GetCallingAssembly().FullName) return null;
        StringBuilder sb = new StringBuilder();
        var k = e;
        for (int i = 0; i < k.Length; i++)
        {
            var c = k[i];
            // The cast keeps only the low 16 bits of c^s.
            sb.Append ((char)(c^s));
        }
        return sb.ToString();
    }
}
