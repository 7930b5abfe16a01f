using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 of a string (UTF-8) as 32 lower-case hex digits.
/// </summary>
public class Md5Sum
{
    public static string Encode(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
