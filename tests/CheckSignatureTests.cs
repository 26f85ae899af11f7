/*
 * Runs iclstat with /s /checksig on recordings made through Record and checks the Signature
 * Details it prints. Sign records with the signer.pfx from the trusting store and its password,
 * plus any extra options. CheckSignature runs iclstat with XDG_CONFIG_HOME pointing at a
 * certificate store, which decides whether the signer's CA is trusted, and requires exit code 0
 * and a performed check. One fact verifies a good signature; the other builds one recording per
 * failure reason and checks each report.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	public class CheckSignatureTests : Programs
	{
		// A copy of stubs/ca, the stand-in certificate authority, laid out as a Mono certificate store.
		private static readonly string TrustingStore = Path.Combine(BinFolder, "ca");

		private string Sign(string name, params string[] options)
		{
			string[] sign = { "--sign", Path.Combine(TrustingStore, "signer.pfx"), "stand-in" };
			return Record(name, sign.Concat(options).ToArray());
		}

		private static string CheckSignature(string file, string store)
		{
			int exitCode;
			string output = Run("iclstat.exe", "XDG_CONFIG_HOME", store, out exitCode, "/s", "/checksig", file);
			Assert.Equal(0, exitCode);
			Assert.Contains("Signature Details (check performed)", output);
			return output;
		}

		[Fact]
		public void VerifiesAFullSignatureAndNamesTheSigner()
		{
			string output = CheckSignature(Sign("i_signed.icl"), TrustingStore);

			Assert.Contains(Field("Signature Type", "Full signature with file content hash and digital signature"), output);
			Assert.Contains(Field("Certificate Issued To", "Example Recorder Signer"), output);
			Assert.Contains(Field("Certificate Issuer Name", "Example Recording CA"), output);
			Assert.Contains(Field("Signature Check", "Full verification of signature successful"), output);
		}

		[Fact]
		public void ReportsEachReasonAVerificationFails()
		{
			string changed = Sign("i_changed.icl");
			byte[] content = File.ReadAllBytes(changed);
			// The first Thinwire packet's data: a run of 100 zero bytes.
			int thinwire = 0;
			// FindIndex returns -1 once the 100 bytes from thinwire on are all zero, so the loop
			// stops at the start of the first run of 100 zeros. Changing one byte there breaks the
			// content hash.
			while (System.Array.FindIndex(content, thinwire, 100, b => b != 0) >= 0)
			{
				thinwire++;
			}
			content[thinwire] = 0xFF;
			File.WriteAllBytes(changed, content);

			string renamed = Path.Combine(Folder, "i_renamed.icl");
			// The signature names i_original.icl, so after the move the recorded name no longer
			// matches the path.
			File.Move(Sign("i_original.icl"), renamed);

			string cut = Sign("i_cut.icl");
			using (FileStream stream = new FileStream(cut, FileMode.Open))
			{
				// Dropping the last two bytes cuts into the end of the file, which iclstat is
				// expected to report as a truncated end signature.
				stream.SetLength(stream.Length - 2);
			}

			// An empty store trusts no CA, so a signature that is otherwise intact cannot be
			// verified.
			string emptyStore = Path.Combine(Folder, "empty");
			Directory.CreateDirectory(emptyStore);

			var cases = new[] {
				new { File = changed, Store = TrustingStore, Reason = "File content has been modified" },
				new { File = renamed, Store = TrustingStore, Reason = "File path in the file signature does not match actual file path" },
				new { File = Sign("i_md5.icl", "--hash-alg", "md5"), Store = TrustingStore, Reason = "Unknown file content hash algorithm" },
				new { File = Sign("i_untrusted.icl"), Store = emptyStore, Reason = "Digital signature cannot be verified" },
				new { File = Record("i_hashonly.icl"), Store = TrustingStore, Reason = "No signature present (clone/tampered/CPS 1.x)" },
				new { File = cut, Store = TrustingStore, Reason = "File is incomplete (truncated end signature)" },
			};
			foreach (var failure in cases)
			{
				string output = CheckSignature(failure.File, failure.Store);
				Assert.Contains(Field("Signature Type", failure.Reason), output);
				Assert.Contains(Field("Signature Check", "Verification of signature failed"), output);
				// A failed check is expected to print no certificate details.
				Assert.DoesNotContain("Certificate Issued To", output);
			}
		}
	}
}
