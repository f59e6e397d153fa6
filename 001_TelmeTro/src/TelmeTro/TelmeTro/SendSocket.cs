/*
 * Sends one UTF-8 text request to the server over a new TCP connection and reads the reply into a
 * fixed-size buffer. The IP comes from the caller, while the port is read from ClassSQLite on
 * every call. Large buffers are also returned as raw bytes for image data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
       
namespace TelmeTro
{
    public class SendSocket
    {
        public static string Send(string pParamEnvio, string pIpServidor, out byte[] pByteOut, int iTotByte = 4096)
        {
            try
            {
                pByteOut = null;

                /* Send to Server */
                IPAddress ipAddress = IPAddress.Parse(pIpServidor);
                // int.Parse throws on an invalid stored port. Only SocketException is caught
                // below, so that error and an invalid IP reach the caller.
                IPEndPoint remoteEP = new IPEndPoint(ipAddress, int.Parse(new BancoDados.ClassSQLite().VerificaExists().PortaServidor));
                Socket sender = new Socket(ipAddress.AddressFamily,
                                        SocketType.Stream, ProtocolType.Tcp);
                sender.Connect(remoteEP);
               
                byte[] msg = Encoding.UTF8.GetBytes(pParamEnvio);
                sender.Send(msg);

                byte[] bytes = new byte[iTotByte];
                int bytesRec = 0;
                // Reads until the buffer is full or the server closes the connection, so any reply
                // longer than iTotByte is cut off.
                while (bytesRec < bytes.Length)
                {
                    int received = sender.Receive(bytes, bytesRec, bytes.Length - bytesRec, SocketFlags.None);
                    if (received == 0)
                        break;
                    bytesRec += received;
                }
                /* Send to Server */

                sender.Close();

                // Above 10000 bytes the raw buffer is exposed, which is how Produtos.GetImagemProd
                // receives image bytes.
                if (iTotByte > 10000)
                {
                    pByteOut = bytes;
                }
                else
                {
                    pByteOut = null;
                }

                // Unfilled buffer bytes are zero, and trimming trailing NUL characters drops them
                // from the text.
                return Encoding.UTF8.GetString(bytes).TrimEnd((char)0);
            }
            catch (SocketException se)
            {
                pByteOut = null;
                // Errors come back as "Erro : " plus the numeric socket error code, the form
                // AdicionarItemComandaMesa checks for.
                return $"Erro : {(int)se.SocketErrorCode}";
            }
        }
    }
}
