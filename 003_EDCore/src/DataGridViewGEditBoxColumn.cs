/*
 * Defines a DataGridView column type whose cells are DataGridViewGEditBoxCell instances. Its edit
 * settings (numeric, date, range, case, format, required and changed colors, mask and validation
 * regex) are kept on the cell template rather than in the column. Each setting property forwards,
 * through reflection keyed by its own member name, to a property of the same name on the template.
 * Setting one also copies the value to this column's cell in every row of the attached grid. The
 * CellTemplate override admits only that cell type or null, which lets the private cast and the
 * reflection helpers assume it. Clone gives the copied column its own template.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Declares no fields of its own, so every edit setting lives on the template cell and on the
    /// cells already in the grid.
    /// </summary>
    public class DataGridViewGEditBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewGEditBoxColumn()
        {
            // Both assignments go through the overridden setter below: null passes its type check,
            // and the new cell becomes the template that every property getter and setter reads
            // and writes.
            CellTemplate = null;
            CellTemplate = new DataGridViewGEditBoxCell();
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Null is let through so the template can be cleared, as the constructor does. Any
                // other cell type is rejected, because GetProperty and SetProperty look up the
                // settings by name on the template's runtime type and the private cast would fail
                // on it.
                if (value != null && !(value is DataGridViewGEditBoxCell))
                {
                    throw new InvalidCastException("DataGridView: WrongCellTemplateType, must be DataGridViewGEditBoxCell");
                }
                base.CellTemplate = value ;
            }
        }
        /// <summary>
        /// Hides the base property to attach a DefaultValue of Automatic for the designer. Reads
        /// and writes go straight to the base property, so sorting behaves as on any text box
        /// column.
        /// </summary>
        [DefaultValue(DataGridViewColumnSortMode.Automatic)]
        public new DataGridViewColumnSortMode SortMode
        {
            get
            {
                return base.SortMode;
            }
            set
            {
                base.SortMode = value;
            }
        }


        #region Properties                                                                                         
        /// <summary>                                                                                    
        /// Gets or sets a value indicating whether this instance is numeric.                            
        /// </summary>                                                                                   
        /// <value>                                                                                      
        ///   <c>true</c> if this instance is numeric; otherwise, <c>false</c>.                          
        /// </value>                                                                                     
        [Category("Data")]
        [Description("Allows only digits to be entered into the edit control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Numeric
        {
            // CallerMemberName fills in "Numeric", so this reads the template's property of that
            // exact name. The same pattern holds for every property in this region. Renaming a
            // property here without renaming the cell's property makes the reflection lookup
            // return null, and the call fails at run time.
            get { return GetProperty<bool>(); }
            // Writes the template first and then this column's cell in each existing row; see
            // SetProperty.
            set { SetProperty<bool>(value); }
        }
        /// <summary>                                                                                    
        /// Gets or sets a value indicating whether this instance is date.                               
        /// </summary>                                                                                   
        /// <value>                                                                                      
        ///   <c>true</c> if this instance is date; otherwise, <c>false</c>.                             
        /// </value>                                                                                     
        [Category("Data")]
        [Description("Allows only dates to be entered into the edit control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool DateEdit
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
        /// <summary>                                                                                    
        /// Gets or sets the decimal places.                                                             
        /// </summary>                                                                                   
        /// <value>                                                                                      
        /// The decimal places.                                                                          
        /// </value>                                                                                     
        [Category("Appearance")]
        [Description("The number of decimal places to allow")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        public int DecimalPlaces
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        /// <summary>                                                                                
        /// Gets or sets the maximum value.                                                           
        /// </summary>                                                                               
        /// <value>                                                                                  
        /// The maximum value.                                                                       
        /// </value>                                                                                 
        [Category("Data")]
        [Description("The maximum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MaximumValue
        {
            // The cast in GetProperty unboxes to double?, so the cell's property must be double?
            // as well. A null stored there comes back as null rather than throwing.
            get { return GetProperty<double?>(); }
            set { SetProperty<double?>(value); }
        }

        /// <summary>                                                                                
        /// Gets or sets the minimum value.                                                          
        /// </summary>                                                                               
        /// <value>                                                                                  
        /// The minimum value.                                                                       
        /// </value>                                                                                 
        [Category("Data")]
        [Description("The minimum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MinimumValue
        {
            get { return GetProperty<double?>(); }
            set { SetProperty<double?>(value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [force upper].
        /// </summary>
        /// <value><c>true</c> if [force upper]; otherwise, <c>false</c>.</value>
        [Category("Appearance")]
        [Description("Forces character input to be in upper case.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public bool ForceUpper
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
        /// <summary>                                                                                    
        /// Gets or sets the number format.                                                              
        /// </summary>                                                                                   
        /// <value>                                                                                      
        /// The number format.                                                                           
        /// </value>                                                                                     
        /// <remarks>Only applicable when Numeric is set to true.</remarks>                              
        [Category("Appearance")]
        [Description("The format to use to display numeric values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(GEditBox.NumberFormats.Plain)]
        public GEditBox.NumberFormats NumberFormat
        {
            // Unboxing through (T) requires the cell's NumberFormat property to be of this exact
            // enum type. A property of the underlying integer type would throw
            // InvalidCastException here.
            get { return GetProperty<GEditBox.NumberFormats>(); }
            set { SetProperty<GEditBox.NumberFormats>(value); }
        }

        /// <summary>                                                                                
        /// Gets or sets a value indicating whether [show commas].                                   
        /// </summary>                                                                               
        /// <value><c>true</c> if [show commas]; otherwise, <c>false</c>.</value>                    
        [Category("Appearance")]
        [Description("Display commas in numeric values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool ShowCommas
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        /// <summary>                                                                                
        /// Gets or sets the date format.                                                            
        /// </summary>                                                                               
        /// <value>                                                                                  
        /// The date format.                                                                         
        /// </value>                                                                                 
        [Category("Appearance")]
        [Description("The format of the dates to be entered")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(GEditBox.DateFormats.FullDate)]
        public GEditBox.DateFormats DateFormat
        {
            get { return GetProperty<GEditBox.DateFormats>(); }
            set { SetProperty<GEditBox.DateFormats>(value); }
        }

        /// <summary>                                                                                    
        /// Gets or sets the start date.                                                                 
        /// </summary>                                                                                   
        /// <value>                                                                                      
        /// The start date.                                                                              
        /// </value>                                                                                     
        [Category("Data")]
        [Description("The earliest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? StartDate
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty<DateTime?>(value); }
        }

        /// <summary>                                                                                
        /// Gets or sets the end date.                                                               
        /// </summary>                                                                               
        /// <value>                                                                                  
        /// The end date.                                                                            
        /// </value>                                                                                 
        [Category("Data")]
        [Description("The latest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? EndDate
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty<DateTime?>(value); }
        }
        /// <summary>                                                            
        /// Gets or sets a value indicating whether this instance is required.   
        /// </summary>                                                           
        /// <value>                                                              
        /// <c>true</c> if this instance is required; otherwise, <c>false</c>.   
        /// </value>                                                             
        [Category("Behavior")]
        [Description("The control should be marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Required
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
        /// <summary>                                                            
        /// Gets or sets a value indicating whether this instance is changed.    
        /// </summary>                                                           
        /// <value>                                                              
        /// <c>true</c> if this instance is changed; otherwise, <c>false</c>.    
        /// </value>                                                             
        [Category("Behavior")]
        [Description("The control should be marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Changed
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
        /// <summary>                                                                        
        /// Gets or sets the color of the required.                                          
        /// </summary>                                                                       
        /// <value>                                                                          
        /// The color of the required.                                                       
        /// </value>                                                                         
        [Category("Appearance")]
        [Description("The background color for the component when marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color RequiredColor
        {
            get { return GetProperty<Color>(); }
            set { SetProperty<Color>(value); }
        }
        /// <summary>                                                                        
        /// Gets or sets the color of the changed.                                           
        /// </summary>                                                                       
        /// <value>                                                                          
        /// The color of the changed.                                                        
        /// </value>                                                                         
        [Category("Appearance")]
        [Description("The background color for the component when marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ChangedColor
        {
            get { return GetProperty<Color>(); }
            set { SetProperty<Color>(value); }
        }
        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        /// <value>The mask.</value>
        public string Mask
        {
            // Carries no designer attributes but uses the same reflection helpers, so the template
            // cell needs a public string property named Mask.
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }
        /// <summary>                                                                        
        /// Gets or sets the validation expression.                                          
        /// </summary>                                                                       
        /// <value>                                                                          
        /// The validation expression.                                                       
        /// </value>                                                                         
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Regex ValidationExpression
        {
            // Hidden from the designer and not serialized, so it can only be assigned in code. The
            // same Regex object reference is handed to the template and to every row cell.
            get { return GetProperty<Regex>(); }
            set { SetProperty<Regex>(value); }
        }
        #endregion

        /// <summary>
        /// Uses a direct cast rather than as: it yields null when no template is set. Any non-null
        /// template is of this type, because the CellTemplate setter rejects others.
        /// </summary>
        private DataGridViewGEditBoxCell GEditBoxTextCellTemplate
        {
            get { return (DataGridViewGEditBoxCell)CellTemplate; }
        }

        public override string ToString()
        {
            // Doubled braces are literal braces in String.Format. A column named Amount at index 2
            // gives "DataGridViewGEditBoxColumn { Name = Amount, Index=2 }", and Index reads -1
            // while the column is not in a grid.
            return String.Format("DataGridViewGEditBoxColumn {{ Name = {0}, Index={1} }}",Name, Index);
        }

        public override object Clone()
        {
            // The cast assumes base.Clone returns an instance of this column type.
            DataGridViewGEditBoxColumn col = (DataGridViewGEditBoxColumn)base.Clone();
            // Assigns a separate copy of the template, so later property sets on either column
            // change only that column's template. This needs a non-null template, since Clone is
            // called on it directly.
            col.CellTemplate = (DataGridViewGEditBoxCell)this.CellTemplate.Clone();
            return col;
        }

        #region Get/Set methods
        /// <summary>
        /// Reads a setting by name from the template through reflection. The property name defaults
        /// to the calling member's name, so callers pass nothing. The template must exist and must
        /// expose a public property of that name whose boxed value casts to T exactly. Unboxing
        /// does not convert, so an int property read as double? throws.
        /// </summary>
        private T GetProperty<T>([System.Runtime.CompilerServices.CallerMemberName]string property = null)
        {
            // Covers a template that was cleared with a null assignment, giving a clear message
            // instead of a NullReferenceException on GetType.
            if (GEditBoxTextCellTemplate == null) throw new InvalidOperationException("DataGridViewColumn: CellTemplate required");
            return (T)GEditBoxTextCellTemplate.GetType().GetProperty(property).GetValue(GEditBoxTextCellTemplate);
        }
        /// <summary>
        /// Counterpart of GetProperty. It updates the template, from which the grid makes cells for
        /// rows added later, and then the cells already present, so a change made after rows exist
        /// still reaches them.
        /// </summary>
        private void SetProperty<T>(T value, [System.Runtime.CompilerServices.CallerMemberName]string property = null)
        {
            // There is no null check before this line, so a template must be set. SetValue does
            // not convert, so the type of value must be assignable to the cell property's type.
            GEditBoxTextCellTemplate.GetType().GetProperty(property).SetValue(GEditBoxTextCellTemplate, value, null);
            // A column not yet added to a grid has only its template, so the per-row pass is
            // skipped.
            if (DataGridView != null)
            {
                DataGridViewRowCollection rows = DataGridView.Rows;
                // Count is read once before the loop. It includes the new-row placeholder when the
                // grid shows one, so that row's cell is updated too.
                int count = rows.Count;
                for (int i = 0; i < count; i++)
                {
                    // SharedRow returns the row without unsharing it. Rows that share one row
                    // object are therefore updated through that single object instead of being
                    // split into separate copies. Index is this column's position within the
                    // grid's cells.
                    DataGridViewGEditBoxCell cell = rows.SharedRow(i).Cells[Index] as DataGridViewGEditBoxCell;
                    // A cell of another type in this column, such as one assigned to a single row,
                    // is left unchanged instead of causing an exception.
                    if (cell != null)
                    {
                        // Each row cell receives the same value as the template. For reference
                        // types such as Regex, every cell ends up holding the same object.
                        cell.GetType().GetProperty(property).SetValue(cell, value, null);
                    }
                }
            }
        }

        #endregion
    }
}
