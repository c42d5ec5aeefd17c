/*
 * Exports a RadGridView's visible columns and rows into a worksheet of an Excel workbook through
 * late-bound COM automation, then saves the workbook to a path and quits Excel. Export drives the
 * whole run: it starts Excel in Initialize, opens or creates the workbook and sheet, applies
 * styles in SetVisuals and writes cells in CopyData, and shuts Excel down in Terminate. The
 * workbook, sheet and style wrappers are kept in fields between these steps. So are the row,
 * dataRow and position counters, which each copy method advances as it writes rows and reports
 * progress through the Progress event.
 */
namespace Telerik.Data
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;

	using Telerik.WinControls.UI;
	using Telerik.WinControls.Data;
	using Telerik.WinControls;

	[System.Obsolete("Use the ExportToExcelML class instead.")]
	public class RadGridViewExcelExporter
	{
		/// <summary>
		/// The row field is the 1-based sheet row that will be written next, dataRow counts the
		/// data rows written so far, and position is the percentage last reported from those two.
		/// </summary>
		private RadGridView	radGridView;
		private	StyleWrapper	rowStyle;
		private	StyleWrapper	columnHeadingStyle;
		private	StyleWrapper	groupStyle;
		private	ExcelAppWrapper	excelApplication;
		private	WorkBookWrapper	workbook;
		private	WorkSheetsWrapper	sheets;
		private	WorkSheetWrapper	workSheet;
		private	int				position;
		private	int				row					=1;
		private	int				dataRow;

		public RadGridViewExcelExporter()
		{
		}

		public event Telerik.Data.ProgressHandler Progress;

		public virtual void OnProgressChange( Telerik.Data.ProgressEventArgs e )
		{
			if( this.Progress != null )
				this.Progress( this, e );
		}

		public void Export( RadGridView gridView ,string path ,string sheetName )
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			// The culture is set to LCID 1033 (en-US) for the late-bound Excel calls, whatever the
			// user's locale; the finally block puts the caller's culture back on every exit path.
			Thread.CurrentThread.CurrentCulture = new CultureInfo(1033);

			try
			{
				this.radGridView = gridView;

				if( false == Initialize() )
				{
					Thread.CurrentThread.CurrentCulture = currentCulture;
					MessageBox.Show( "Excel could be initialized so no export will be done.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}

				if( true == File.Exists( path ) )
				{
					// When the file exists, the named sheet is reused if it is there; otherwise a
					// new sheet is added after the last one, because the second argument of
					// Sheets.Add is After.
					workbook = excelApplication.WorkBooks.Open( path );
					SetWorkingSheet( sheetName );
					if( null == workSheet )
					{
						object oItem = sheets.GetProperty( "Item", sheets.Count );
						object obj = this.workbook.Sheets.InvokeMethod("Add", new object[] { Type.Missing, oItem, Type.Missing, Type.Missing });
						this.workSheet = new WorkSheetWrapper( obj );
						this.workSheet.SetProperty("Name", sheetName);
					}
					// The old sheet's contents are cleared so that no rows from an earlier, longer
					// export remain below the new data.
					ClearAllCells();
				}
				else
				{
					// A new workbook has no sheet with the requested name, so its first sheet is
					// renamed instead.
					workbook = excelApplication.WorkBooks.Add();
					sheets = workbook.Sheets;
					object oSheet = sheets.GetProperty( "Item", 1 );
					this.workSheet = new WorkSheetWrapper( oSheet );
					this.workSheet.SetProperty("Name", sheetName);
				}

				SetVisuals();
				CopyData();

				try
				{
					// Close saves the workbook to path. If this throws a COMException, the message
					// is shown and neither Terminate nor the final 100% progress event runs.
					workbook.Close( true, path, System.Type.Missing );
					Terminate();
					ProgressEventArgs stepProgress	= new ProgressEventArgs( 100 );
					OnProgressChange( stepProgress );
				}
				catch( System.Runtime.InteropServices.COMException )
				{
					MessageBox.Show( "User closed Excel manually, so we don't have to do that" );
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
		}

		/// <summary>
		/// Each named style is looked up first, and the indexer throws when the style is missing,
		/// so the catch block creates it. A style already in an existing workbook is reused with
		/// its current settings. New styles give headings and group rows white Arial on black, and
		/// data rows black Arial 10 on white.
		/// </summary>
		private void SetVisuals()
		{
			try
			{
				this.columnHeadingStyle =workbook.Styles[ "styleColumnHeadings" ];
			}
			catch
			{
				this.columnHeadingStyle = workbook.Styles.Add( "styleColumnHeadings" );
				this.columnHeadingStyle.Font.SetProperty( "Name", "Arial" );
				this.columnHeadingStyle.Font.SetProperty( "Size", 12 );
				this.columnHeadingStyle.Font.SetProperty( "Color", 0xffffff );
				this.columnHeadingStyle.Interior.SetProperty( "Color", 0 );
				this.columnHeadingStyle.Interior.SetProperty( "Pattern", XlPattern.xlPatternSolid );
			}

			try
			{
				this.rowStyle =workbook.Styles[ "styleRows" ];
			}
			catch
			{
				this.rowStyle = workbook.Styles.Add( "styleRows" );
				this.rowStyle.Font.SetProperty( "Name", "Arial" );
				this.rowStyle.Font.SetProperty( "Size", 10 );
				this.rowStyle.Font.SetProperty( "Color", 0 );
				this.rowStyle.Interior.SetProperty( "Color", 0xffffff );
				this.rowStyle.Interior.SetProperty( "Pattern", XlPattern.xlPatternSolid );
			}

			try
			{
				this.groupStyle =workbook.Styles[ "styleGroups" ];
			}
			catch
			{
				this.groupStyle = workbook.Styles.Add( "styleGroups" );
				this.groupStyle.Font.SetProperty( "Name", "Arial" );
				this.groupStyle.Font.SetProperty( "Size", 10 );
				this.groupStyle.Font.SetProperty( "Color", 0xffffff );
				this.groupStyle.Interior.SetProperty( "Color", 0 );
				this.groupStyle.Interior.SetProperty( "Pattern", XlPattern.xlPatternSolid );
			}
		}

		/// <summary>
		/// Scans the sheets 1-based and returns the matching index, or -1. It reads the sheets
		/// field, so that field must already be set, and it leaves workSheet on the last sheet it
		/// checked.
		/// </summary>
		private int GetSheetIndex( string sheetName )
		{
			for( int i = 1;i <= sheets.Count;i++ )
			{
				this.workSheet = new WorkSheetWrapper(sheets.GetProperty( "Item", i ));
				string name = (string)this.workSheet.GetProperty( "Name" );
				if( name.Equals( sheetName ) )
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Caches workbook.Sheets and leaves workSheet on the sheet whose name matches exactly
		/// (case-sensitive), or null when none does, which Export uses to decide whether to add a
		/// sheet.
		/// </summary>
		private int SetWorkingSheet( string sheetName )
		{
			sheets = workbook.Sheets;

			for( int i = 1;i <= sheets.Count;i++ )
			{
				this.workSheet = new WorkSheetWrapper(sheets.GetProperty( "Item", i ));
				string name = (string)this.workSheet.GetProperty( "Name" );
				if( name.Equals( sheetName ) )
					return i;
			}

			this.workSheet = null;
			return -1;
		}

		/// <summary>
		/// A leaf group writes its items as rows. Otherwise each subgroup gets a summary row in
		/// column 1 with the group style, followed by its own rows by recursion.
		/// </summary>
		private void CopyDataGroup(DataGroup group)
		{
			int columnIndex=1;
			if(group.Groups.Count == 0)
			{
				for(int j=0; j<group.ItemCount; j++)
				{					
					for( int i=0;i<this.radGridView.Columns.Count;i++ )
					{
						if(this.radGridView.Columns[i].IsVisible)
						{
							object val= group[j].Cells[i].Value;
							if(val == null)
								val=string.Empty;
							SetCell( this.workSheet, row, columnIndex++, val.ToString(), rowStyle.Name );
						}					
					}
					columnIndex=1;
					row++;
					this.dataRow++;
					// The progress is truncated to a whole percent of all grid rows, for example 3
					// of 8 rows gives 37.
					this.position = (int)(100 * (double)dataRow/this.radGridView.Rows.Count);
					ProgressEventArgs stepProgress	= new ProgressEventArgs( position );
					OnProgressChange( stepProgress );
				}
			}
			else
			{
				for(int i=0; i<group.Groups.Count; i++)
				{
					DataGroup g= group.Groups[i];
					this.SetCell( this.workSheet, row, 1,g.GroupRow.GetSummary(), this.groupStyle.Name);
					row++;
					this.CopyDataGroup(g);
				}
			}
		}

		/// <summary>
		/// Writes the template's rows in order, with no group rows. Hidden columns are skipped and
		/// columnIndex is advanced only for visible ones, so the Excel columns stay contiguous:
		/// visible grid columns 0 and 2 land in sheet columns 1 and 2.
		/// </summary>
		private void CopyDataGroup(GridViewTemplate gridTemplate)
		{
			int columnIndex=1;
			for(int j=0; j<gridTemplate.RowCount; j++)
			{					
				for( int i=0;i<this.radGridView.Columns.Count;i++ )
				{
					if(radGridView.Columns[i].IsVisible)
					{
						object val= gridTemplate.Rows[j].Cells[i].Value;
						if(val == null)
							val=string.Empty;
						SetCell( this.workSheet, row, columnIndex++, val.ToString(), rowStyle.Name );
					}					
				}
				columnIndex=1;
				row++;
				this.dataRow++;
				this.position = (int)(100 * (double)dataRow/this.radGridView.Rows.Count);
				ProgressEventArgs stepProgress	= new ProgressEventArgs( position );
				OnProgressChange( stepProgress );
			}
		
		}

		/// <summary>
		/// The counters are reset so that each export writes the headers to row 1 and the data from
		/// row 2.
		/// </summary>
		private void CopyData()
		{
			this.position=0;
			row=1;
			dataRow=0;

			int columnIndex=1;
			try
			{
				for( int i=0;i<this.radGridView.Columns.Count;i++ )
				{
					if(radGridView.Columns[i].IsVisible)
					{
						SetCell( this.workSheet, row, columnIndex++, radGridView.Columns[i].HeaderText, columnHeadingStyle.Name );
					}
				}
				row=2;				
				CopyDataGroup(this.radGridView.MasterTemplate);							
			}
			catch(System.Exception)
			{
				// If the grid is being disposed, the error is swallowed, Excel is quit and
				// progress is reported as complete.
				if( this.radGridView.Disposing || this.radGridView.IsDisposed )
				{
					Terminate();
					ProgressEventArgs stepProgress	= new ProgressEventArgs( 100 );
					OnProgressChange( stepProgress );
				}
				else
				{
					// The partly written sheet is dropped unsaved and the error is passed on.
					workbook.Close( false, System.Type.Missing, System.Type.Missing );
					Terminate();
					throw;
				}
			}
		}

		/// <summary>
		/// Writes the value, then applies the named style and a thin, continuous, automatic-colour
		/// border to the same cell of the current workSheet.
		/// </summary>
		private void SetCell( WorkSheetWrapper worksheet, int row, int col, object Value, string StyleName )
		{
			SetCell( worksheet, row, col, Value );
			RangeWrapper rngI	= workSheet.GetCells( row,col );
			rngI.InvokeMethod("Select");
			rngI.SetProperty("Style", StyleName);
			rngI.Borders.SetProperty("Weight", XlBorderWeight.xlThin);
			rngI.Borders.SetProperty("LineStyle",XlLineStyle.xlContinuous);
			rngI.Borders.SetProperty("ColorIndex",XlColorIndex.xlColorIndexAutomatic);
		}

		private void SetCell( WorkSheetWrapper worksheet, int row, int col, object Value )
		{
			RangeWrapper rngI	= workSheet.GetCells( row, col );
			rngI.InvokeMethod( "Select" );
			rngI.SetProperty( "Value2", Value.ToString() );
			// The column is autofitted after every write so that its width follows the longest
			// value written so far.
			rngI.Columns.EntireColumn.InvokeMethod( "AutoFit" );
		}

		/// <summary>
		/// Selects the CurrentRegion, but the method returns the range from GetCells(), and that
		/// range is what ClearAllCells clears.
		/// </summary>
		private RangeWrapper SelectAllCells()
		{
			RangeWrapper rngI	= workSheet.GetCells();
			rngI.InvokeMethod( "Select" );
			ComWrapperBase crngI	= new ComWrapperBase( rngI.GetProperty( "CurrentRegion" ) );
			crngI.InvokeMethod( "Select" );
			return rngI;
		}

		private void ClearAllCells()
		{
			RangeWrapper rngI	= SelectAllCells();
			// ClearContents removes values but keeps formatting, so styles from an earlier export
			// stay on the cells.
			rngI.InvokeMethod( "ClearContents" );
		}

		private void Terminate()
		{
			// UserControl is set to false before Quit so that Excel closes instead of staying open
			// for the user. The field is then nulled, so Initialize must run before the next
			// export.
			this.excelApplication.UserControl = false;
			this.excelApplication.Quit();
			this.excelApplication = null;
		}


		private bool Initialize()
		{
			excelApplication = null;
			// GetTypeFromProgID returns null when Excel is not registered on the machine, and
			// Initialize then returns false.
			Type t = Type.GetTypeFromProgID("Excel.Application");
			if( null != t )
			{
				object o = Activator.CreateInstance(t);
				if( null != o )
					excelApplication = new ExcelAppWrapper( o );
			}
			return !( null == excelApplication );
		}
	}
}
