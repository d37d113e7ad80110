/*
 * Packs a signed report into one packet file and reopens such a packet for reading. CompileReport
 * fills a CompiledReportInfo and signs the data manager's content with a certificate taken from a
 * file or from bytes. It then writes three packet entries: an integrity record, the serialized
 * info and the signed content. The constructor extracts a packet into a temporary directory,
 * rehashes the info entry and then the signed content in the writer's order, and compares the
 * result with the stored record. UnsignedReportFile unpacks the content lazily, once per instance,
 * and Dispose releases every open stream and the temporary directory.
 */
using System;
using System.IO;
using Kz.GammaTech.X509;
using CryptoTools;
using PluginSdk.Tools;
using ReportContentManaging.Exceptions;
using ReportContentManaging.Tools;

namespace ReportContentManaging.CompiledReport
{
	public class CompiledReportManager : IDisposable
	{
		public CompiledReportManager(string reportFile)
		{
			// Created before the try, so the Dispose call in the catch block can assert it is
			// non-null and remove it.
			_tmpDir = new TempDirectoryHolder();
			try
			{
				// Held open with FileShare.Read for the instance's lifetime; DataLocation returns
				// this stream's path.
				_compiledReportFile = new FileStream(reportFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				PacketManager.ExtractPacketToFolder(reportFile, _tmpDir.DirectoryPath);

				DataIntegrity dataIntegrityEtalon;
				using (FileStream dataIntegrityReader = new FileStream(GetFullFilePath(ReportHashFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					dataIntegrityEtalon = DataIntegrity.LoadFrom(dataIntegrityReader);
				}
				File.Delete(GetFullFilePath(ReportHashFileName));

				DataIntegrity actualDataIntegrity = new DataIntegrity();
				using (FileStream infoReader = new FileStream(GetFullFilePath(ReportInfoFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					actualDataIntegrity.HashData(infoReader);
					// Rewound after hashing so the info is parsed from the same bytes that were
					// hashed.
					infoReader.Position = 0;
					_reportInfo = CompiledReportInfo.LoadFrom(infoReader);
				}
				File.Delete(GetFullFilePath(ReportInfoFileName));

				// Kept open so SignedReportFile can return its name. It is hashed after the info,
				// matching the writer's order (info first, then content); swapping the order gives
				// a different hash and the check fails.
				_fsSignedReport = new FileStream(GetFullFilePath(SignedReportFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				actualDataIntegrity.HashData(_fsSignedReport);
				CheckDataIntegrity(actualDataIntegrity, dataIntegrityEtalon);
			}
			catch (Exception ex)
			{
				// Each stream is null-checked in Dispose, so a failure at any step releases only
				// what had been opened before the exception is wrapped.
				Dispose();
				throw new CannotOpenCompiledReportException(reportFile, ex);
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			if (_compiledReportFile != null)
			{
				_compiledReportFile.Dispose();
			}
			if (_fsSignedReport != null)
			{
				_fsSignedReport.Dispose();
			}
			if (_fsUnsignedReport != null)
			{
				_fsUnsignedReport.Dispose();
			}
			System.Diagnostics.Debug.Assert(_tmpDir != null);
			_tmpDir.Dispose();
		}
		#endregion

		public string DataLocation
		{
			get { return _compiledReportFile.Name; }
		}

		private string GetFullFilePath(string relativePath)
		{
			return Path.Combine(_tmpDir.DirectoryPath, relativePath);
		}

		#region Compilation
		private static ReportSignerInfo getSignerInfo(Stream certStream, string password)
		{
			ReportSignerInfo result = new ReportSignerInfo();

			X509Certificate t_cert = CryptoLib.GetCMSCertificate(certStream, password);
			// Only the subject DN and the validity dates are kept. UnsignedReportFile later
			// compares this DN string with the certificate that unsigning returns.
			result.SingerInfoString = t_cert.SubjectDN.ToString();
			result.NotValidBefore = t_cert.NotBefore;
			result.NotValidAfter = t_cert.NotAfter;

			return result;
		}

		private static Stream getCertStream(ReportCompilationInfo compilationInfo)
		{
			Stream result;
			// A non-empty CertificateFile takes precedence; CertificateData is used only when no
			// file name is given.
			if (String.IsNullOrEmpty(compilationInfo.CertificateFile))
			{
				result = new MemoryStream(compilationInfo.CertificateData);
			}
			else
			{
				result = new FileStream(compilationInfo.CertificateFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			return result;
		}

		public static void CompileReport(string destinationFile, ReportCompilationInfo compilationInfo)
		{
			CompiledReportInfo reportInfo = new CompiledReportInfo();
			reportInfo.Id = Guid.NewGuid();
			reportInfo.ReportDescription = compilationInfo.Description;
			reportInfo.ReportElements = compilationInfo.ElementsData;
			reportInfo.SystemInfo = compilationInfo.ContentManager.ReportSystemInfo;

			using (Stream certStream = getCertStream(compilationInfo))
			{
				reportInfo.ReportSigner = getSignerInfo(certStream, compilationInfo.CertificatePassword);
			}

			using (TempDirectoryHolder tmpDir = new TempDirectoryHolder())
			{
				string signedReportPath = Path.Combine(tmpDir.DirectoryPath, SignedReportFileName);
				// A second, fresh stream is opened because the first one has already been read by
				// getSignerInfo.
				using (Stream certStream = getCertStream(compilationInfo))
				{
					CryptoLib.SignFile(signedReportPath, compilationInfo.ContentManager.DataManager.DataLocation, certStream, compilationInfo.CertificatePassword);
				}
				WriteCopmiledReportFile(destinationFile, signedReportPath, reportInfo);
			}
		}

		private static void WriteCopmiledReportFile(string destinationFile, string signedReportFile, CompiledReportInfo info)
		{
			// Any existing destination is deleted before the PacketManager is created on that
			// path.
			if (File.Exists(destinationFile))
			{
				File.Delete(destinationFile);
			}

			using (MemoryStream infoStream = new MemoryStream())
			{
				using (MemoryStream dataIntegrityStream = new MemoryStream())
				{
					using (PacketManager pm = new PacketManager(destinationFile))
					{
						using (FileStream contentFile = new FileStream(signedReportFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							DataIntegrity contentDataIntegrity = new DataIntegrity();
							info.SaveTo(infoStream);
							infoStream.Position = 0;
							// The info bytes are hashed first and the content second; the
							// constructor must hash in the same order for the values to match.
							contentDataIntegrity.HashData(infoStream);
							// Both streams are rewound after hashing so their full contents are
							// added to the packet.
							infoStream.Position = 0;
							contentDataIntegrity.HashData(contentFile);
							contentFile.Position = 0;
							contentDataIntegrity.SaveTo(dataIntegrityStream);
							dataIntegrityStream.Position = 0;
							// The entry names must match the constants the constructor looks up
							// after extraction.
							pm.AddElement(ReportHashFileName, dataIntegrityStream);
							pm.AddElement(ReportInfoFileName, infoStream);
							pm.AddElement(SignedReportFileName, contentFile);
							pm.Commit();
						}
					}
				}
			}
		}
		#endregion

		public string SignedReportFile
		{
			get
			{
				return _fsSignedReport.Name;
			}
		}

		public X509Certificate SignerCertificate
		{
			get
			{
				// _signerCertificate is set only as a side effect of UnsignedReportFile. Reading
				// that property here fills it, or throws when the DN does not match the info.
				if (_signerCertificate == null)
				{
					string unsignedFile = UnsignedReportFile;
					System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(unsignedFile));
				}
				System.Diagnostics.Debug.Assert(_signerCertificate != null);
				return _signerCertificate;
			}
		}

		public byte[] SignerCertificateRaw
		{
			get
			{
				return SignerCertificate.GetEncoded();
			}
		}

		public string UnsignedReportFile
		{
			get
			{
				if (_fsUnsignedReport == null)
				{
					// Unsigns only once; later calls reuse the open unsigned file and the
					// certificate taken from it. The signer named in the info file is covered only
					// by the unkeyed hash, so it must be the one that signed the content.
					X509Certificate signer = CryptoLib.UnsignFile(SignedReportFile, GetFullFilePath(UnpackedReportFileName));
					if (signer.SubjectDN.ToString() != _reportInfo.ReportSigner.SingerInfoString)
						throw new CompiledReportContentCorruptedException();
					_signerCertificate = signer;
					_fsUnsignedReport = new FileStream(GetFullFilePath(UnpackedReportFileName), FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				return _fsUnsignedReport.Name;
			}
		}

		public CompiledReportInfo ReportInfo
		{
			get
			{
				return _reportInfo;
			}
		}

		/// <summary>
		/// Entry names inside the packet; UnpackedReportFileName is not a packet entry but the file
		/// that unsigning writes into the temporary directory.
		/// </summary>
		private const string ReportHashFileName = "ReportHash.xml";
		private const string ReportInfoFileName = "ReportInfo.xml";
		private const string SignedReportFileName = "SignedReport.rpt";
		private const string UnpackedReportFileName = "Report.rpt";

		private static void CheckDataIntegrity(DataIntegrity actual, DataIntegrity etalon)
		{
			// Compares hash values only; the signature and the signer named in the info file are
			// checked solely when the content is unsigned.
			if (actual.DataHash != etalon.DataHash)
			{
				throw new CompiledReportContentCorruptedException();
			}
		}

		private readonly TempDirectoryHolder _tmpDir = null;
		private readonly CompiledReportInfo _reportInfo = null;
		private readonly FileStream _fsSignedReport = null;
		private FileStream _fsUnsignedReport = null;
		private X509Certificate _signerCertificate = null;

		private FileStream _compiledReportFile = null;
	}
}
