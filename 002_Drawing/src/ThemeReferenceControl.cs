/*
 * Shows one theme reference as a list item: its key, the names of its theme's styles and image
 * data, and a scaled thumbnail. SetThemeReference looks the theme up through
 * ThemeManager.FindOrCreate, fills the labels and attaches the paint handler, so no thumbnail is
 * drawn before it is called. The paint handler keeps the rendered thumbnail in a bitmap and
 * rebuilds it only when the canvas size changes. Dispose releases that bitmap.
 */
using System; using System.Windows.Forms; using Belvefen.Drawing; using System.Drawing;
using System.Drawing.Imaging; internal sealed class ThemeReferenceControl : ListItemControl { private ThemeReference themeReference; private Theme theme; private Bitmap thumbnail; private Label nameLabel; private Label stylesLabel; private Label imageDataLabel; private AntiAliasCanvas sampleControl; private TableLayoutPanel table; private readonly System.ComponentModel.Container components; public ThemeReferenceControl(){InitializeComponent();}
/// <summary>
/// Each name is followed by ", " while the remaining count is above zero, so styles A, B, C give
/// "Styles: A, B, C". A null theme gives only the prefix.
/// </summary>
private static string FormatStyles(Theme source){string text="Styles: ";if(source==null)return text;int remaining=source.Styles.Count;Belvefen.Drawing.Styles.StyleCollection.Enumerator enumerator=source.Styles.GetEnumerator();while(enumerator.MoveNext()){Belvefen.Drawing.Styles.Style style=enumerator.Current;remaining--;text=text+style.Name+(remaining>0?", ":"");}return text;}
/// <summary>
/// Joins image data names the same way, for example "ImageData: X, Y".
/// </summary>
private static string FormatImageData(Theme source){string text="ImageData: ";if(source==null)return text;int remaining=source.ImageDataObjects.Count;ImageDataCollection.Enumerator enumerator=source.ImageDataObjects.GetEnumerator();while(enumerator.MoveNext()){ImageData imageData=enumerator.Current;remaining--;text=text+imageData.Name+(remaining>0?", ":"");}return text;}
/// <summary>
/// If no theme is found for the reference, both lists show only their prefix.
/// </summary>
protected override void Dispose(bool disposing){if(disposing){this.components?.Dispose();this.thumbnail?.Dispose();this.thumbnail=null;}base.Dispose(disposing);}public ThemeReference GetThemeReference(){return themeReference;}public void SetThemeReference(ThemeReference reference){themeReference=reference;this.nameLabel.Text=themeReference.Key;theme=ThemeManager.FindOrCreate(themeReference);this.stylesLabel.Text=FormatStyles(theme);this.imageDataLabel.Text=FormatImageData(theme);this.sampleControl.BackColor=Color.LightGray;this.sampleControl.Paint+=new PaintEventHandler(this.OnSamplePaint);}
/// <summary>
/// The bitmap is one pixel smaller than the canvas in each direction. A 54x54 canvas gives a 53x53
/// bitmap, and the theme is scaled into a 47x47 area inset by 3 pixels. If no theme is found,
/// nothing is drawn.
/// </summary>
private void OnSamplePaint(object sender,PaintEventArgs e){int width=this.sampleControl.Width-1;int height=this.sampleControl.Height-1;if(this.thumbnail==null||this.thumbnail.Width!=width||this.thumbnail.Height!=height){Theme current=ThemeManager.FindOrCreate(themeReference);if(current==null)return;this.thumbnail?.Dispose();this.thumbnail=new Bitmap(width,height,PixelFormat.Format32bppPArgb);using(Graphics graphics=Graphics.FromImage(this.thumbnail)){graphics.Clear(Color.Transparent);const int inset=3;FRectangle target=new FRectangle(inset,inset,width-2*inset,height-2*inset);current.RenderTo(graphics,new ScalingTranslation(current.Bounds,target,true));}}
// The bitmap already matches the canvas, so it is drawn unscaled.
if(this.thumbnail!=null)e.Graphics.DrawImageUnscaled(this.thumbnail,0,0);}
/// <summary>
/// A mouse press on a label or the table moves focus to this item.
/// </summary>
private void OnChildMouseDown(object sender,MouseEventArgs e){this.Focus();}private void InitializeComponent(){this.nameLabel=new Label();this.stylesLabel=new Label();this.imageDataLabel=new Label();this.sampleControl=new AntiAliasCanvas();this.table=new TableLayoutPanel();this.table.SuspendLayout();this.SuspendLayout();this.nameLabel.AutoEllipsis=true;this.nameLabel.Dock=DockStyle.Fill;this.nameLabel.Location=new Point(55,1);this.nameLabel.Margin=new Padding(1,1,0,1);this.nameLabel.Name="_nameLabel";this.nameLabel.Size=new Size(235,13);this.nameLabel.TabIndex=6;this.nameLabel.Text="Namespace.ClassName";this.nameLabel.TextAlign=ContentAlignment.MiddleLeft;this.nameLabel.MouseDown+=new MouseEventHandler(OnChildMouseDown);
this.stylesLabel.AutoEllipsis=true;this.stylesLabel.Dock=DockStyle.Fill;this.stylesLabel.Location=new Point(55,16);this.stylesLabel.Margin=new Padding(1,1,0,1);this.stylesLabel.Name="_stylesLabel";this.stylesLabel.Size=new Size(235,13);this.stylesLabel.TabIndex=6;this.stylesLabel.Text="Styles: Name1, Name2, Name3, Name4, Name5, Name6, Name7, Name8";this.stylesLabel.MouseDown+=new MouseEventHandler(OnChildMouseDown);
this.imageDataLabel.AutoEllipsis=true;this.imageDataLabel.Dock=DockStyle.Fill;this.imageDataLabel.Location=new Point(55,31);this.imageDataLabel.Margin=new Padding(1,1,0,1);this.imageDataLabel.Name="_imageDataLabel";this.imageDataLabel.Size=new Size(235,22);this.imageDataLabel.TabIndex=6;this.imageDataLabel.Text="ImageData: Name1, Name2, Name3, Name4, Name5, Name6, Name7";this.imageDataLabel.MouseDown+=new MouseEventHandler(OnChildMouseDown);
this.sampleControl.BackColor=Color.White;this.sampleControl.Dock=DockStyle.Fill;this.sampleControl.Location=new Point(0,0);this.sampleControl.Margin=new Padding(0);this.sampleControl.Name="_sampleControl";this.table.SetRowSpan(this.sampleControl,3);this.sampleControl.ContextMenuEnabled=false;this.sampleControl.Size=new Size(54,54);this.sampleControl.TabIndex=32;HoverTips.SetToolTip(this.sampleControl,"A thumbnail of the Theme");
this.table.AutoSize=true;this.table.AutoSizeMode=AutoSizeMode.GrowAndShrink;this.table.ColumnCount=2;this.table.ColumnStyles.Add(new ColumnStyle());this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100F));this.table.Controls.Add(this.sampleControl,0,0);this.table.Controls.Add(this.imageDataLabel,1,2);this.table.Controls.Add(this.nameLabel,1,0);this.table.Controls.Add(this.stylesLabel,1,1);this.table.Dock=DockStyle.Fill;
this.table.Location=new Point(1,1);this.table.Margin=new Padding(0);this.table.Name="_table";this.table.RowCount=3;this.table.RowStyles.Add(new RowStyle());this.table.RowStyles.Add(new RowStyle());this.table.RowStyles.Add(new RowStyle());this.table.Size=new Size(290,54);this.table.TabIndex=33;this.table.MouseDown+=new MouseEventHandler(OnChildMouseDown);this.AutoScaleDimensions=new SizeF(6F,13F);base.AutoSize=true;
base.AutoSizeMode=AutoSizeMode.GrowAndShrink;this.Controls.Add(this.table);this.Name="ThemeReferenceControl2";this.Size=new Size(292,56);this.table.ResumeLayout(false);this.ResumeLayout(false);this.PerformLayout();}}
