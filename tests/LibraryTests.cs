/*
 * Runs the library's volume, table, record set and database-info calls against real files. Each
 * test gets its own temporary directory from the field initializer and constructor, and Dispose
 * removes the directory with everything in it. The helpers build databases, insert records and
 * read names back. The tests check what later calls see after earlier ones: data reread after a
 * remount, sort order, cursor movement, edits, and values of each type.
 */
using System;
using System.IO;
using Dallerex.CeDb;
using Xunit;

namespace CEDB.Tests
{
	/// <summary>
	/// The library's public calls on volumes in temporary files; the system volume's file is a new
	/// temporary one for each test.
	/// </summary>
	public class LibraryTests : IDisposable
	{
		/// <summary>
		/// Property ids used by Insert and Name to set and find properties, and passed as sort
		/// orders; the tests never split them.
		/// </summary>
		const uint idName = 0x0001001F;
		const uint idAge = 0x00020003;
		/// <summary>
		/// The random name is made once per test instance; the constructor creates the directory,
		/// and Dispose deletes it recursively, including any volume files written there.
		/// </summary>
		string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public LibraryTests()
		{
			Directory.CreateDirectory(m_strDir);
			// Set in the constructor, before any test body calls UseSystem.
			Environment.SetEnvironmentVariable("CEDB_SYSTEM_VOLUME", Path.Combine(m_strDir, "system.cevol"));
		}

		public void Dispose()
		{
			Directory.Delete(m_strDir, true);
		}

		string VolumeFile()
		{
			return Path.Combine(m_strDir, "test.cevol");
		}

		/// <summary>
		/// Returns the new database's object id, which tests compare with CeDbTable.Id and pass to
		/// CeOidInfo; a propidSort of 0 is used where the order does not matter.
		/// </summary>
		static int CreateDatabase(CeDbVolume volume, string strName, uint propidSort)
		{
			CeDbInfo info = new CeDbInfo();
			info.Flags = CeDbValidFlags.ValidCreate;
			info.Name = strName;
			info.Type = 7;
			info.SortOrderCount = 1;
			// Writes the sort property id as four bytes at offset 88 of the info's byte form, the
			// same offset the contacts test reads its sort property from.
			BitConverter.GetBytes(propidSort).CopyTo((byte[])info, 88);
			// Copied to a local because CeCreateDatabaseEx takes the guid by ref.
			CEGUID ceguid = volume.CeGuid;
			return CeDbApi.CeCreateDatabaseEx(ref ceguid, info);
		}

		/// <summary>
		/// The name is always stored; the age only when given, so a null age leaves the record
		/// without that property, which the sort test relies on.
		/// </summary>
		static void Insert(CeDbRecordSet recset, string strName, int? nAge)
		{
			CeDbRecord record = new CeDbRecord();
			CeDbProperty prop = new CeDbProperty(idName);
			prop.SetValue(strName);
			record.Properties.Add(prop);
			if (nAge != null)
			{
				prop = new CeDbProperty(idAge);
				prop.SetValue((int)nAge);
				record.Properties.Add(prop);
			}
			recset.Insert(record);
		}

		/// <summary>
		/// A Read past the end gives a record with Id 0; mapping that to null lets asserts compare
		/// positions and names in one array.
		/// </summary>
		static string Name(CeDbRecord record)
		{
			return record.Id == 0 ? null : (string)record.Properties[idName].GetValue();
		}

		[Fact]
		public void VolumeKeepsItsRecordsInItsFile()
		{
			// The first volume creates the file, writes Ann and unmounts; the second reopens the
			// same file with OpenExisting, so finding Ann proves the record was kept in the file.
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.CreateNew);
				Assert.True(volume.IsMounted);
				CreateDatabase(volume, "People", idName);
				CeDbRecordSet recset = new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0);
				Insert(recset, "Ann", 30);
				recset.Close();
				volume.Unmount();
				Assert.False(volume.IsMounted);
			}
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.OpenExisting);
				Assert.True(volume.IsMounted);
				CeDbRecordSet recset = new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0);
				Assert.Equal("Ann", Name(recset.Read()));
				recset.Close();
				CEGUID ceguid = volume.CeGuid;
				// Dispose unmounts, so unmounting the saved guid again fails.
				volume.Dispose();
				Assert.False(volume.IsMounted);
				Assert.False(CeDbApi.CeUnmountDBVol(ref ceguid));
			}
		}

		[Fact]
		public void MountFollowsEachDisposition()
		{
			CeDbVolume volume = new CeDbVolume();
			// No file exists yet, so OpenExisting and TruncateExisting both fail and OpenAlways
			// then creates it.
			volume.Mount(VolumeFile(), FileFlags.OpenExisting);
			Assert.False(volume.IsMounted);
			volume.Mount(VolumeFile(), FileFlags.TruncateExisting);
			Assert.False(volume.IsMounted);
			volume.Mount(VolumeFile(), FileFlags.OpenAlways);
			Assert.True(volume.IsMounted);
			CreateDatabase(volume, "People", 0);
			volume.Unmount();
			// The file now exists, so CreateNew fails and OpenAlways opens it with People still
			// there.
			volume.Mount(VolumeFile(), FileFlags.CreateNew);
			Assert.False(volume.IsMounted);
			volume.Mount(VolumeFile(), FileFlags.OpenAlways);
			Assert.Equal("People", new CeDbTable(volume, "People").Name);
			new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0).Close();
			volume.Unmount();
			// TruncateExisting empties the file, so People is gone until it is created again;
			// CreateAlways below empties it the same way.
			volume.Mount(VolumeFile(), FileFlags.TruncateExisting);
			Assert.Throws<CeDbException>(() => new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0));
			CreateDatabase(volume, "People", 0);
			volume.Unmount();
			volume.Mount(VolumeFile(), FileFlags.CreateAlways);
			Assert.Throws<CeDbException>(() => new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0));
			volume.Dispose();
		}

		[Fact]
		public void SystemVolumeHoldsTheContactsDatabase()
		{
			CeDbVolume volume = new CeDbVolume();
			// The system volume reports not mounted, yet its tables open.
			volume.UseSystem();
			Assert.False(volume.IsMounted);
			CeDbTable table = new CeDbTable(volume, "Contacts Database");
			CeDbRecordSet recset = table.Open(CeDbOpenFlags.None, 0x4013001F);
			Assert.Equal(0, recset.Read().Id);
			recset.Close();
			CeDbInfo info = new CeOidInfo(volume.CeGuid, table.Id).GetCeDbInfo();
			Assert.Equal(1, info.SortOrderCount);
			Assert.Equal(0x4013001Fu, BitConverter.ToUInt32((byte[])info, 88));
		}

		[Fact]
		public void TableOpensByNameInItsSortOrder()
		{
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.CreateNew);
				// Ages 10, none, 9 and -3 are inserted in that order, with Al having no age.
				int oid = CreateDatabase(volume, "People", idAge);
				CeDbTable table = new CeDbTable(volume, "People");
				CeDbRecordSet recset = table.Open(CeDbOpenFlags.None, 0);
				Assert.Equal(oid, table.Id);
				Insert(recset, "Cy", 10);
				Insert(recset, "Al", null);
				Insert(recset, "Bo", 9);
				Insert(recset, "Di", -3);
				recset.Close();

				// Numbers as numbers, those without the property last; AutoIncrement moves on
				// with each Read.
				recset = table.Open(CeDbOpenFlags.AutoIncrement, idAge);
				// Numerically -3 < 9 < 10 gives Di, Bo, Cy, whereas as text "10" would sort before
				// "9"; Al follows, and the fifth Read is past the end, so Name gives null.
				Assert.Equal(new[] { "Di", "Bo", "Cy", "Al", null },
					new[] { Name(recset.Read()), Name(recset.Read()), Name(recset.Read()), Name(recset.Read()), Name(recset.Read()) });
				recset.Close();
				// Strings as text; without AutoIncrement Read stays where it is.
				recset = table.Open(CeDbOpenFlags.None, idName);
				// Sorted by name, Al comes first even though it was inserted second.
				Assert.Equal("Al", Name(recset.Read()));
				Assert.Equal("Al", Name(recset.Read()));
				recset.Close();
				// A second Close does not throw.
				recset.Close();

				Assert.Throws<CeDbException>(() => new CeDbTable(volume, "Nobody").Open(CeDbOpenFlags.None, 0));
			}
		}

		[Fact]
		public void RecordSetMovesInsertsUpdatesAndDeletes()
		{
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.CreateNew);
				CreateDatabase(volume, "People", idName);
				CeDbTable table = new CeDbTable(volume, "People");
				// Sorted by name, the three records read Al, Bo, Cy whatever order they were
				// inserted in.
				CeDbRecordSet recset = table.Open(CeDbOpenFlags.None, idName);
				Insert(recset, "Cy", 1);
				Insert(recset, "Al", 2);
				Insert(recset, "Bo", 3);

				Assert.True(recset.MoveLast());
				Assert.Equal("Cy", Name(recset.Read()));
				Assert.True(recset.MovePrev());
				Assert.Equal("Bo", Name(recset.Read()));
				Assert.True(recset.MoveFirst());
				CeDbRecord al = recset.Read();
				Assert.Equal("Al", Name(al));
				Assert.True(recset.MoveNext());
				CeDbRecord bo = recset.Read();
				Assert.True(recset.MoveNext());
				// Moving past Cy returns false and leaves the cursor past the end, where Read
				// gives Id 0.
				Assert.False(recset.MoveNext());
				Assert.Equal(0, recset.Read().Id);
				Assert.True(recset.MoveFirst());
				Assert.False(recset.MovePrev());

				// Update sets the given property and keeps the others.
				al.Properties[idName].SetValue("Dee");
				// Renamed to Dee, the record now sorts after Cy, so MoveLast finds it with the
				// same Id and its age of 2 kept.
				recset.Update(al);
				Assert.True(recset.MoveLast());
				CeDbRecord dee = recset.Read();
				Assert.Equal("Dee", Name(dee));
				Assert.Equal(al.Id, dee.Id);
				Assert.Equal(2, dee.Properties[idAge].GetValue());

				// One record is deleted by record and the other by id, leaving only Cy.
				recset.Delete(bo);
				recset.Delete(dee.Id);
				Assert.True(recset.MoveFirst());
				Assert.Equal("Cy", Name(recset.Read()));
				Assert.False(recset.MoveNext());
				recset.Close();
			}
		}

		[Fact]
		public void EachTypeReadsBackUnchanged()
		{
			DateTime time = new DateTime(2006, 5, 4, 3, 2, 1, DateTimeKind.Local);
			byte[] photo = { 1, 2, 3, 4, 5 };
			CeDbVolume volume = new CeDbVolume();
			volume.UseSystem();
			CeDbRecordSet recset = new CeDbTable(volume, "Contacts Database").Open(CeDbOpenFlags.None, 0);
			CeDbRecord record = new CeDbRecord();
			CeDbProperty[] props = {
				new CeDbProperty(CeDbType.Int16, 1), new CeDbProperty(CeDbType.UInt16, 2),
				new CeDbProperty(CeDbType.Int32, 3), new CeDbProperty(CeDbType.UInt32, 4),
				new CeDbProperty(CeDbType.Double, 5), new CeDbProperty(CeDbType.Bool, 6),
				new CeDbProperty(CeDbType.FileTime, 7), new CeDbProperty(CeDbType.String, 0x4013),
				new CeDbProperty(CeDbType.Blob, 9) };
			// Values go in as int literals, but reading back gives short, ushort and bool, because
			// each property's declared type decides the type that comes back.
			props[0].SetValue(-2);
			props[1].SetValue(65535);
			props[2].SetValue(-70000);
			props[3].SetValue(4000000000u);
			props[4].SetValue(-1.25);
			props[5].SetValue(1);
			props[6].SetValue(time);
			props[7].SetValue("Ünïcode");
			props[8].SetValue(photo);
			foreach (CeDbProperty prop in props)
				record.Properties.Add(prop);
			recset.Insert(record);
			// The contacts database starts empty in each test, so the record read is the one just
			// inserted.
			record = recset.Read();

			Assert.Equal((short)-2, record.Properties[props[0].PropID].GetValue());
			Assert.Equal((ushort)65535, record.Properties[props[1].PropID].GetValue());
			Assert.Equal(-70000, record.Properties[props[2].PropID].GetValue());
			Assert.Equal(4000000000u, record.Properties[props[3].PropID].GetValue());
			Assert.Equal(-1.25, record.Properties[props[4].PropID].GetValue());
			Assert.Equal(true, record.Properties[props[5].PropID].GetValue());
			Assert.Equal(time, record.Properties[props[6].PropID].GetValue());
			Assert.Equal("Ünïcode", record.Properties[props[7].PropID].GetValue());
			Assert.Equal(photo, record.Properties[props[8].PropID].GetValue());
			// GetId gets back the id that was given to the constructor from the packed PropID.
			Assert.Equal(0x4013, CeDbPropertyID.GetId(props[7].PropID));
			recset.Close();
		}

		[Fact]
		public void OidInfoDescribesADatabase()
		{
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.CreateNew);
				int oid = CreateDatabase(volume, "People", idName);
				CeDbRecordSet recset = new CeDbTable(volume, "People").Open(CeDbOpenFlags.None, 0);
				Insert(recset, "Al", 1);
				Insert(recset, "Bo", 2);
				recset.Close();

				CeDbInfo info = new CeOidInfo(volume.CeGuid, oid).GetCeDbInfo();
				Assert.Equal("People", info.Name);
				Assert.Equal(7, info.Type);
				Assert.Equal(2, info.NumRecords);
				Assert.Equal(1, info.SortOrderCount);
				// An object id with no database behind it makes the CeOidInfo constructor throw,
				// and the message ends with the last error code.
				InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => new CeOidInfo(volume.CeGuid, oid + 100));
				Assert.EndsWith("Last error=87", e.Message);
			}
		}

		[Fact]
		public void CreateDatabaseGivesItsIdOnceForAName()
		{
			using (CeDbVolume volume = new CeDbVolume())
			{
				volume.Mount(VolumeFile(), FileFlags.CreateNew);
				CEGUID ceguid = volume.CeGuid;
				CeDbInfo info = new CeDbInfo();
				info.Name = "A long name that does not fit the field";
				// Clear wipes the long name, so the check below sees only the name set after it.
				info.Clear();
				info.Flags = CeDbValidFlags.ValidCreate;
				info.Name = "Short";
				int oid = CeDbApi.CeCreateDatabaseEx(ref ceguid, info);
				Assert.NotEqual(0, oid);
				Assert.Equal("Short", new CeOidInfo(ceguid, oid).GetCeDbInfo().Name);
				// A second create with the same name returns 0, as does a create on an invalid
				// guid.
				Assert.Equal(0, CeDbApi.CeCreateDatabaseEx(ref ceguid, info));
				CEGUID invalid = CEGUID.InvalidGuid();
				Assert.Equal(0, CeDbApi.CeCreateDatabaseEx(ref invalid, info));
			}
		}
	}
}
