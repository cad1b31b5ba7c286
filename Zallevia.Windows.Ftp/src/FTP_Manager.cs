/*
 * Moves files between this machine and a remote device over FTP, building a fresh FtpWebRequest
 * for each transfer, listing or deletion. StartFTP_Server logs in to the device over a raw TCP
 * session on port 23 and sends a command. The other methods address the device by a host URL with
 * each remote path appended to it. Every FTP request is passive and binary and does not keep its
 * connection alive. The FTP methods catch their exceptions and report any failure as
 * DownloadFailed, while StartFTP_Server lets exceptions escape.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Zallevia.Windows.Ftp
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state beyond the remote device
    /// itself.
    /// </summary>
    public class FTP_Manager
    {
        #region FTP Server

        /// <summary>
        /// Performs a line-based login by hand: it reads a reply, writes the username, reads,
        /// writes the password, reads, then writes the command, each followed by a newline.
        /// </summary>
        public static FileManagementErrors StartFTP_Server(string ip)
        {
            string ip_Address = ip;
            string username = "root";
            string password = "PASSWORD_PLACEHOLDER";

            // Parse throws FormatException for text that is not an IP address, before any
            // connection is attempted.
            IPAddress remoteIPAddress = System.Net.IPAddress.Parse(ip_Address);
            int remotePortNumber = 23;
            string command = "startftp";

            // The constructor connects at once. A refused or unreachable connection throws out of
            // this method, because nothing here catches it.
            var client = new TcpClient(remoteIPAddress.ToString(), remotePortNumber);

            byte[] commandByte_username = Encoding.ASCII.GetBytes(username);
            byte[] commandByte_password = Encoding.ASCII.GetBytes(password);
            byte[] commandByteCommand = Encoding.ASCII.GetBytes(command);
            byte[] commandByteEnter = Encoding.ASCII.GetBytes("\n");

            // The pause gives the device time to send its greeting, so the single Read that
            // follows is more likely to see a complete prompt.
            Thread.Sleep(300);
            byte[] data = new Byte[256];

            // One Read returns whatever has arrived, up to 256 bytes. Any remaining part of a
            // longer reply is picked up by the next Read, and the replies are only printed, never
            // checked.
            Int32 bytes = client.GetStream().Read(data, 0, data.Length);
            Console.WriteLine("1: " + Encoding.ASCII.GetString(data, 0, bytes));

            // The newline goes in a separate write, so the device receives "root" and then "\n" as
            // one line of input.
            client.GetStream().Write(commandByte_username, 0, commandByte_username.Length);
            client.GetStream().Write(commandByteEnter, 0, commandByteEnter.Length);

            Thread.Sleep(300);
            data = new Byte[256];
            bytes = client.GetStream().Read(data, 0, data.Length);
            Console.WriteLine("2: " + Encoding.ASCII.GetString(data, 0, bytes));

            client.GetStream().Write(commandByte_password, 0, commandByte_password.Length);
            client.GetStream().Write(commandByteEnter, 0, commandByteEnter.Length);

            Thread.Sleep(300);
            data = new Byte[256];
            bytes = client.GetStream().Read(data, 0, data.Length);
            Console.WriteLine("3: " + Encoding.ASCII.GetString(data, 0, bytes));

            client.GetStream().Write(commandByteCommand, 0, commandByteCommand.Length);
            client.GetStream().Write(commandByteEnter, 0, commandByteEnter.Length);

            data = new Byte[256];
            // This read comes before the pause, so it returns only the part of the command's reply
            // that has already arrived.
            bytes = client.GetStream().Read(data, 0, data.Length);
            
            Thread.Sleep(300);
            Console.WriteLine("Befehl gesendet " + Encoding.ASCII.GetString(data, 0, bytes));

            client.GetStream().Close();
            client.Close();
            // Success is returned whenever no exception occurred, whatever the device replied.
            return FileManagementErrors.Success;
        }


        /// <summary>
        /// Downloads remoteFile to localFile by copying the response stream in 2048-byte chunks.
        /// </summary>
        public static FileManagementErrors GetFileFTP_Server(string host, string username, string password, string remoteFile, string localFile)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(username, password);
				// With KeepAlive false, each request opens its own control connection and closes
				// it once the response is closed.
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                Stream responseStream = response.GetResponseStream();
                // FileMode.Create overwrites an existing local file or creates a new one.
                FileStream writeStream = new FileStream(localFile, FileMode.Create);

                int Length = 2048;
                Byte[] buffer = new Byte[Length];
                // Read returns 0 only at the end of the stream, which ends the copy loop.
                int bytesRead = responseStream.Read(buffer, 0, Length);
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = responseStream.Read(buffer, 0, Length);
                }

                responseStream.Close();
                response.Close();
                writeStream.Close();
            }
            catch (WebException)
            {
                return FileManagementErrors.DownloadFailed;
            }
            catch (Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            return FileManagementErrors.Success;
        }

        /// <summary>
        /// Works like GetFileFTP_Server, but the contents come back as a string in data instead of
        /// being written to disk.
        /// </summary>
        public static FileManagementErrors GetDataFTP_Server(string host, string username, string password, string remoteFile, out string data)
        {
            // data is set first so the out parameter is assigned on every path. If the transfer
            // fails after some chunks, data keeps the text read so far.
            data = "";
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(host + remoteFile);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                Stream responseStream = response.GetResponseStream();
                

                int Length = 2048;
                Byte[] buffer = new Byte[Length];
                int bytesRead = responseStream.Read(buffer, 0, Length);
                while (bytesRead > 0)
                {
                    // Each chunk is decoded as UTF-8 on its own and appended to data.
                    data += Encoding.UTF8.GetString(buffer, 0,  bytesRead);
                    bytesRead = responseStream.Read(buffer, 0, Length);
                }

                responseStream.Close();
                response.Close();
            }
            catch (WebException)
            {
                return FileManagementErrors.DownloadFailed;
            }
            catch (Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            return FileManagementErrors.Success;
        }

		/// <summary>
		/// Lists the directory at host + remoteFile, then deletes each listed name under a fixed
		/// application folder using a fixed root account instead of the caller's credentials.
		/// </summary>
		public static FileManagementErrors DeleteProjectFTP_Server(string host, string username, string password, string remoteFile)
		{
			try
			{
				//List all existing projects
				FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
				request.Method = WebRequestMethods.Ftp.ListDirectory;
				request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
				FtpWebResponse response = (FtpWebResponse)request.GetResponse();

				Stream responseStream = response.GetResponseStream();
				StreamReader reader = new StreamReader(responseStream);

				// A listing such as "a.fcz\r\nb.xml\r\n" splits into "a.fcz\r", "b.xml\r" and a
				// trailing empty string.
				String[] projectFiles = reader.ReadToEnd().Split('\n');

				if (projectFiles.Length < 1)
				{
					reader.Close();
					responseStream.Close();
					response.Close();
					return FileManagementErrors.DownloadFailed;
				}

				// Delete all existing projects
				if (projectFiles.Length > 1)
				{
					// The loop stops one element early, skipping the last piece of the split. When
					// the listing ends with a newline, that piece is the empty string.
					for (int i = 0; i < projectFiles.Length - 1; i++)
					{
						// Only the bare name from the listing is used, so the name is joined to
						// the fixed folder. Carriage returns left by a "\r\n" listing are then
						// stripped.
						string file = "/ffx/codesys/prj/sequencer/app/" + projectFiles[i];
						file = file.Replace("\r", "");
						// The first failed deletion stops the loop, and the method returns
						// DownloadFailed without trying the remaining files.
						if(DeleteFileFTP_Server(host, "root", "PASSWORD_PLACEHOLDER", file) != FileManagementErrors.Success)
						{
							reader.Close();
							responseStream.Close();
							response.Close();
							return FileManagementErrors.DownloadFailed;
						}
					}
				}

				reader.Close();
				responseStream.Close();
				response.Close();
			}
			catch (WebException)
			{
				return FileManagementErrors.DownloadFailed;
			}
			catch (Exception)
			{
				return FileManagementErrors.DownloadFailed;
			}
			return FileManagementErrors.Success;
		}

		/// <summary>
		/// Sends a single DELE-style request for host + remoteFile. Success means the server
		/// answered without an error status.
		/// </summary>
		public static FileManagementErrors DeleteFileFTP_Server(string host, string username, string password, string remoteFile)
		{
			try
			{
				//Delete File
				FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
				request.Method = WebRequestMethods.Ftp.DeleteFile;
				request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
				FtpWebResponse response = (FtpWebResponse)request.GetResponse();

				Stream responseStream = response.GetResponseStream();

				responseStream.Close();
				response.Close();
			}
			catch (WebException)
			{
				return FileManagementErrors.DownloadFailed;
			}
			catch (Exception)
			{
				return FileManagementErrors.DownloadFailed;
			}
			return FileManagementErrors.Success;
		}

		/// <summary>
		/// Uploads the project archive itself into the remoteFile folder, then uploads each entry
		/// of that archive as a separate file beside it.
		/// </summary>
		public static FileManagementErrors UploadProjectFTP_Server(string host, string username, string password, string remoteFile, Project project, string uploadName = null)
        {
            //Write Project File First

            if (WriteFileFTP_Server(host, username, password, project.SaveLocation, remoteFile + (uploadName == null ? Path.GetFileName(project.SaveLocation) : uploadName + ".fcz")) != FileManagementErrors.Success)
            {
                // When uploadName is null, the archive keeps its local file name. Otherwise it is
                // stored as uploadName + ".fcz".
                return FileManagementErrors.DownloadFailed;
            }

            try
            {
                // The local archive at SaveLocation is opened read-only, and the using block
                // disposes it on every exit, including the early returns.
                using (var archive = ZipFile.OpenRead(project.SaveLocation))
                {
                    foreach (ZipArchiveEntry file in archive.Entries)
                    {
                        //open the file we are saving/extracting.
                        var reader = new StreamReader(archive.GetEntry(file.FullName).Open());
                        //Shove entire open file into a string.
                        string data = reader.ReadToEnd();

                        // The entry path is appended to the folder, so remoteFile "/app/" with
                        // entry "cfg/x.xml" gives "/app/cfg/x.xml".
                        if (WriteDataFTP_Server(host, username, password, data, remoteFile + file.FullName) != FileManagementErrors.Success)
                        {
                            return FileManagementErrors.DownloadFailed;
                        }
                    }
                }
            }
            catch(Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            return FileManagementErrors.Success;
        }

        /// <summary>
        /// Uploads a local file by reading it fully into memory and sending it in one write.
        /// </summary>
        public static FileManagementErrors WriteFileFTP_Server(string host, string username, string password, string localFile, string remoteFile)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
                // The whole file is loaded at once, and its length is declared as ContentLength
                // before the request stream is opened.
                byte[] fileContents = File.ReadAllBytes(localFile);
                request.ContentLength = fileContents.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();

                // Closing the request stream sends the data, and GetResponse waits for the
                // server's reply, so a rejected upload surfaces here as a WebException.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.GetResponseStream().Close();
                response.Close();
            }
            catch (WebException)
            {
                return FileManagementErrors.DownloadFailed;
            }
            catch (Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            return FileManagementErrors.Success;
        }

        /// <summary>
        /// Does the same as WriteFileFTP_Server, except that the uploaded bytes come from a string.
        /// </summary>
        public static FileManagementErrors WriteDataFTP_Server(string host, string username, string password, string data, string remoteFile)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
                // The string is sent as UTF-8 bytes, and ContentLength counts bytes, not
                // characters.
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                request.ContentLength = buffer.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(buffer, 0, buffer.Length);
                requestStream.Close();

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.GetResponseStream().Close();
                response.Close();
            }
            catch (WebException)
            {
                return FileManagementErrors.DownloadFailed;
            }
            catch (Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            return FileManagementErrors.Success;
        }

        #endregion

        /// <summary>
        /// Lists a remote folder and returns the name, without its extension, of the first entry
        /// whose name contains ".fcz".
        /// </summary>
        public static FileManagementErrors GetProjectFTP_Server(string host, string username, string password, string remoteFile, out string projectName)
        {
            projectName = "";
            try
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = new NetworkCredential(username, password);
				request.KeepAlive = false;
				request.UseBinary = true;
				request.UsePassive = true;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);

                String[] projectFiles = reader.ReadToEnd().Split('\n');

                // As in DeleteProjectFTP_Server, the last split element is skipped and carriage
                // returns are removed from each name.
                for (int i = 0; i < projectFiles.Length -1; i++)
                {
                    string file = projectFiles[i];
                    file = file.Replace("\r", "");
                    // Contains matches ".fcz" anywhere in the name. For example, "x.fcz.bak"
                    // passes, and GetFileNameWithoutExtension then yields "x.fcz".
                    if (file.Contains(".fcz"))
                    {
                        file = Path.GetFileNameWithoutExtension(file);
                        projectName = file;
                        // The method returns as soon as it finds a match, for example "demo.fcz\r"
                        // becomes "demo".
                        return FileManagementErrors.Success;
                    }

                }

                reader.Close();
                responseStream.Close();
                response.Close();
            }
            catch (WebException)
            {
                return FileManagementErrors.DownloadFailed;
            }
            catch (Exception)
            {
                return FileManagementErrors.DownloadFailed;
            }
            // When no entry matches, the result is still Success, with projectName left as the
            // empty string.
            return FileManagementErrors.Success;
        }
    }
}
