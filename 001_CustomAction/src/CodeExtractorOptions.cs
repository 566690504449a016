/*
 * Seeds per-user registry settings that map file extensions to begin and end comment markers, and
 * adds one entry for Haskell files. Main first asks CheckRegistry whether the root key and its ID,
 * BeginTags and EndTags subkeys all exist; if they do, it only writes the Haskell entry through
 * WriteHaskell. Otherwise it builds a list of ExtensionComment records, either from a resource
 * assembly on disk via reflection or from hard-coded defaults when that fails. It writes that list
 * with SaveToRegistry and then adds the Haskell entry. The three subkeys are parallel tables keyed
 * by the same value name, so one name links an extension list to its begin and end markers.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using System.Resources;
using System.Collections;

namespace CustomAction
{
	class CodeExtractorOptions
	{
		#region Static Variables
		/// <summary>
		/// Path under HKEY_CURRENT_USER; the three subkey names below are appended to it with a
		/// backslash.
		/// </summary>
		private static string s_strRoot = "SOFTWARE\\Microsoft\\VisualStudio\\7.1\\AddIns\\FacultyClient.Connect\\Code Extractor Options";
		private static string s_strCollapseValue = "Collapse";
		private static string s_strPromptForTodoValue = "PromptForTodo";
		private static string s_strIDKey = "ID";
		private static string s_strBeginTagsKey = "BeginTags";
		private static string s_strEndTagsKey = "EndTags";
		#endregion

		#region private datamembers

		private bool m_collapse;
		private bool m_todo;
		
		#endregion


		#region Static Code
		/// <summary>
		/// Opens each key read-only just to test that it exists, closing any that opened. Returns
		/// true only when the root and all three subkeys are present, which WriteHaskell needs so
		/// it never works on null keys.
		/// </summary>
		public static bool CheckRegistry()
		{
			// make sure the appropriate registry entries exist
			RegistryKey root = Registry.CurrentUser.OpenSubKey( s_strRoot );
			RegistryKey rkeyExtensionIDs = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strIDKey );
			RegistryKey rkeyBeginTags = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strBeginTagsKey );
			RegistryKey rkeyEndTags = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strEndTagsKey );
			if( root != null ) root.Close();
			if( rkeyExtensionIDs != null ) rkeyExtensionIDs.Close();
			if( rkeyBeginTags != null ) rkeyBeginTags.Close();
			if( rkeyEndTags != null ) rkeyEndTags.Close();
			
			if( ( rkeyExtensionIDs != null ) &&
				( rkeyBeginTags != null ) &&
				( rkeyEndTags != null ) && 
				( root != null ) ) 
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Loads the assembly from a fixed path under Program Files. For every type in it, it calls
		/// GetLocalizedString with nine resource names and appends three records per type: C-like,
		/// C and VB. An assembly with two types thus yields six entries. Exceptions from loading or
		/// invoking propagate to the caller, where Main falls back to defaults.
		/// </summary>
		public static System.Collections.ArrayList LoadDataFromResource()
		{
			System.Collections.ArrayList array = new System.Collections.ArrayList();

			string strProgramFilesFolder =  Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			string strClientResourcesFilepath = strProgramFilesFolder + "\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\AcademicAM\\AMClientResources.dll";
			
			
			Assembly ClientResources = Assembly.LoadFile( strClientResourcesFilepath );

			// For all the types in AMClientResources, which include the resource class.
			string strClikeExtensions = "";
			string strClikeBeginComment = "";
			string strClikeEndComment = "";
			string strCExtensions = "";
			string strCBeginComment = "";
			string strCEndComment = "";
			string strVBExtensions = "";
			string strVBBeginComment = "";
			string strVBEndComment = "";

			foreach( Type t in ClientResources.GetTypes() )
			{
				MethodInfo mi = t.GetMethod("GetLocalizedString");

				// The type is passed as the Invoke target; for a static method that target
				// argument is ignored.
				strClikeBeginComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCPPBeginTag" } );
				strClikeEndComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCPPEndTag" } );
				strClikeExtensions = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCPPExtensions" } );
				
				array.Add( new ExtensionComment( strClikeExtensions, strClikeBeginComment, strClikeEndComment ) );
				
				
				strCBeginComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCBeginTag" } );
				strCEndComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCEndTag" } );
				strCExtensions = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultCExtensions" } );
				array.Add( new ExtensionComment( strCExtensions, strCBeginComment, strCEndComment ) );
				
				
				strVBBeginComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultVBBeginTag" } );
				strVBEndComment = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultVBEndTag" } );
				strVBExtensions = (string)mi.Invoke( t, new object[] { "ToolsOptionsDefaultVBExtensions" } );
				
				array.Add( new ExtensionComment( strVBExtensions, strVBBeginComment, strVBEndComment ) );
				
			}

			return array;
		}


		/// <summary>
		/// Rebuilds the three tables from scratch: the old subkeys are deleted, recreated empty,
		/// then filled in list order.
		/// </summary>
		public static void SaveToRegistry( System.Collections.ArrayList array )
		{
			RegistryKey rkeyExtensionIDs = null;
			RegistryKey rkeyBeginTags	 = null;
			RegistryKey rkeyEndTags		 = null;
			RegistryKey root			 = null;

			int iCount = 0;
			string strID = null;

				root = Registry.CurrentUser.CreateSubKey( s_strRoot );
				if( root == null )
				{
					return;
				}
			
				// DeleteSubKey throws when the subkey is missing or still has subkeys. Those
				// errors are swallowed so a first run still proceeds.
				try
				{
					root.DeleteSubKey( s_strIDKey );
				} catch( Exception ) {}
				
				try 
				{
					root.DeleteSubKey( s_strBeginTagsKey );
				} catch( Exception ) {}
				
				try 
				{
					root.DeleteSubKey( s_strEndTagsKey );
				} catch( Exception ) {}

				rkeyExtensionIDs = root.CreateSubKey( s_strIDKey );
				rkeyBeginTags	 = root.CreateSubKey( s_strBeginTagsKey );
				rkeyEndTags		 = root.CreateSubKey( s_strEndTagsKey );

				// Both options are set to DWORD 1 each time the tables are rebuilt.
				root.SetValue( s_strCollapseValue, 1 );
				root.SetValue( s_strPromptForTodoValue, 1 );
				
				foreach( ExtensionComment ec in array )
				{
					// The ID is the entry's position, so the three-entry fallback list gives the
					// names 0, 1 and 2. The same name is written in all three subkeys.
					strID = iCount.ToString();
					rkeyExtensionIDs.SetValue( strID, ec.Extensions );
					rkeyBeginTags.SetValue( strID, ec.BeginComment );
					rkeyEndTags.SetValue( strID, ec.EndComment );
					iCount++;
				}
				rkeyExtensionIDs.Close();
				rkeyBeginTags.Close();
				rkeyEndTags.Close();
				root.Close();
		}


		/// <summary>
		/// Adds or overwrites the value named haskell in each table, beside the numeric IDs. The
		/// subkeys are opened writable and must already exist; otherwise OpenSubKey returns null
		/// and the SetValue calls throw. Main only runs this after CheckRegistry succeeds or after
		/// SaveToRegistry has run.
		/// </summary>
		public static void WriteHaskell( ExtensionComment ec )
		{
			RegistryKey root			 = Registry.CurrentUser.OpenSubKey( s_strRoot ); 
			RegistryKey rkeyRoot		 = Registry.CurrentUser.OpenSubKey( s_strRoot, true ); 
			RegistryKey rkeyExtensionIDs = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strIDKey, true );
			RegistryKey rkeyBeginTags	 = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strBeginTagsKey, true );
			RegistryKey rkeyEndTags		 = Registry.CurrentUser.OpenSubKey( s_strRoot + "\\" + s_strEndTagsKey, true );
			
			rkeyExtensionIDs.SetValue( "haskell", ec.Extensions ); 
			rkeyBeginTags.SetValue( "haskell", ec.BeginComment ); 
			rkeyEndTags.SetValue( "haskell", ec.EndComment ); 
			rkeyExtensionIDs.Close();
			rkeyBeginTags.Close();
			rkeyEndTags.Close();
			rkeyRoot.Close();
			root.Close();
		}
		#endregion

		[STAThread]
		static void Main(string[] args)
		{
			ExtensionComment ec = new ExtensionComment( ".hs", "--BEGIN_STUDENT_CODE", "--END_STUDENT_CODE" );

			if( CheckRegistry() )
			{
				WriteHaskell( ec );
			}
			else
			{
				// The registry is incomplete, so defaults are written first. WriteHaskell must
				// come after SaveToRegistry, because SaveToRegistry deletes and recreates the
				// subkeys and would drop an earlier haskell value.
				ArrayList a = new ArrayList();
				try
				{
					a = LoadDataFromResource();
				}
				catch( Exception )
				{
					// Try the hard coded properties, this is only for testing.
					ExtensionComment cpp  = new ExtensionComment(".cpp, .cs, .jsl, .h", "//BEGIN_STUDENT_CODE", "//END_STUDENT_CODE" );
					ExtensionComment c    = new ExtensionComment(".c", "/*BEGIN_STUDENT_CODE*/", "/*END_STUDENT_CODE*/" );
					ExtensionComment vb   = new ExtensionComment(".vb", "'BEGIN_STUDENT_CODE", "'END_STUDENT_CODE" );
					
					ExtensionComment[] ecArray = new ExtensionComment[] { cpp, c, vb };
					a = new System.Collections.ArrayList( ecArray );
				}

				SaveToRegistry( a );
				WriteHaskell( ec );	
			}
		}
	
	}
	/// <summary>
	/// One table row. Extensions is stored as given, for example the comma-separated ".cpp, .cs,
	/// .jsl, .h", together with the strings written as that row's begin and end tags.
	/// </summary>
	struct ExtensionComment
	{
		public string Extensions;
		public string BeginComment;
		public string EndComment;
		public ExtensionComment( string ext, string begin, string end )
		{
			Extensions = ext;
			BeginComment = begin;
			EndComment = end;
		}
	}
}
