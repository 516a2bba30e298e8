/*
 * Writes an XML-style diagnostic dump of an HPS World's settings and of the Database's portfolios,
 * windows and root segments to a text file. Dump opens the writer into the shared _file field,
 * then calls DumpWorld and DumpDatabase, which fan out into the per-object Dump helpers.
 * DumpSegment calls itself for each subsegment. Every line goes through FileWriteLine, which puts
 * the shared _indent in front of it, and nested content sits inside using blocks of
 * IndentPushPop(_indent). Exceptions are caught in the two public entry points and passed to Log,
 * so callers never see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HPS;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
	class HPSDump
	{
		/// <summary>
		/// Assigned only by Dump's using statement, so FileWriteLine and every Dump helper must run
		/// inside that block; outside it the writer is null or already disposed.
		/// </summary>
		private StreamWriter _file = null;
		/// <summary>
		/// Shared by every writer method: its text is written in front of each line, and
		/// IndentPushPop scopes around nested content change it while the scope is open.
		/// </summary>
		private Indent _indent = new Indent();

		private void Log(string str)
		{
		}
		/// <summary>
		/// string.Format renders _indent through its ToString, then appends the text, so the indent
		/// prefix is whatever that object currently prints.
		/// </summary>
		private void FileWriteLine(string str)
		{
			_file.WriteLine(string.Format("{0}{1}", _indent, str.Str()));
		}

		/// <summary>
		/// With the default skipIfContentIsEmpty, null or zero-length content writes nothing at
		/// all, so absent settings leave no empty elements. Passing false writes the element even
		/// for empty content. The content is inserted between the tags as given.
		/// </summary>
		private void FileWriteElement(string name, string content, bool skipIfContentIsEmpty = true)
		{
			if (skipIfContentIsEmpty)
			{
				if (content == null || content.Length == 0)
					return;
			}

			FileWriteLine("<" + name.Str() + ">" + content.Str() + "</" + name.Str() + ">");
		}

		/// <summary>
		/// Builds the path Desktop/gfx-diagnostic-files/HPSDump.&lt;timestamp&gt;.xml and hands it
		/// to Dump. The timestamp only goes down to the second, so two calls within the same second
		/// choose the same path, and Dump deletes the earlier file before writing.
		/// </summary>
		public void DumpAutoChooseFilePath(World w)
		{
			try {
				// some users won't have permissions to write to the desktop
				string toolSubFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "gfx-diagnostic-files");
				// Succeeds quietly when the folder already exists. A failure here, such as missing
				// write access, is caught below and no dump is written.
				System.IO.Directory.CreateDirectory(toolSubFolder);

				string datetime = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
				string filePath = System.IO.Path.Combine(toolSubFolder, string.Format("HPSDump.{0}.xml", datetime));

				Dump(w, filePath);
			}
			catch (System.Exception e)
			{
				Log("EXCEPTION: " + e.Message + ", " + e.StackTrace);
			}
		}

		public void Dump(World w, string filePath)
		{
			try {
				// A directory with this exact name cannot be replaced by a file, so the dump stops
				// here without writing anything.
				if (System.IO.Directory.Exists(filePath))
				{
					Log("output path already exists and is a directory, " + filePath);
					return;
				}

				if (System.IO.File.Exists(filePath))
				{
					System.IO.File.Delete(filePath);
				}

				// The using statement both sets the shared _file and disposes it when the block
				// ends, including when a helper throws. The outer catch then runs with the file
				// already closed.
				using (_file = new StreamWriter(filePath))
				{
					// The root HPS element holds two sections in fixed order, World first and then
					// Database.
					FileWriteLine("<HPS>");

					using (new IndentPushPop(_indent))
					{
						FileWriteLine("<World>");
						using (new IndentPushPop(_indent))
						{
							DumpWorld(w);
						}
						FileWriteLine("</World>");

						FileWriteLine("<Database>");
						using (new IndentPushPop(_indent))
						{
							DumpDatabase();
						}
						FileWriteLine("</Database>");
					}

					FileWriteLine("</HPS>");
				}
			}
			catch (System.Exception e)
			{
				Log("EXCEPTION: " + e.Message + ", " + e.StackTrace);
			}
		}

		/// <summary>
		/// Each setting is read into its own block-scoped variable and written through
		/// FileWriteElement, so a setting that comes back null or empty is left out of the output.
		/// </summary>
		private void DumpWorld(World w)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1World.html
			{
				string driverConfigFile;
				w.ShowDriverConfigFile(out driverConfigFile);
				FileWriteElement("DriverConfigFile", driverConfigFile);
			}

			{
				string exchangeLibraryDirectory;
				w.ShowExchangeLibraryDirectory(out exchangeLibraryDirectory);
				FileWriteElement("ExchangeLibraryDirectory", exchangeLibraryDirectory);
			}

			{
				string[] fontDirectories;
				w.ShowFontDirectories(out fontDirectories);

				// The FontDirectories wrapper is written only when HasAny holds for the array, so
				// an empty list leaves no wrapper.
				if (fontDirectories.HasAny())
				{
					FileWriteLine("<FontDirectories>");
					using (new IndentPushPop(_indent))
					{
						foreach (var fd in fontDirectories)
						{
							FileWriteElement("FontDirectory", fd);
						}
					}
					FileWriteLine("</FontDirectories>");
				}
			}

			{
				string materialLibraryDirectory;
				w.ShowMaterialLibraryDirectory(out materialLibraryDirectory);
				FileWriteElement("MaterialLibraryDirectory", materialLibraryDirectory);
			}

			{
				string parasolidBodyshopDirectory;
				w.ShowParasolidBodyshopDirectory(out parasolidBodyshopDirectory);
				FileWriteElement("ParasolidBodyshopDirectory", parasolidBodyshopDirectory);
			}

			{
				string parasolidSchemaDirectory;
				w.ShowParasolidSchemaDirectory(out parasolidSchemaDirectory);
				FileWriteElement("ParasolidSchemaDirectory", parasolidSchemaDirectory);
			}

			{
				string publishResourceDirectory;
				w.ShowPublishResourceDirectory(out publishResourceDirectory);
				FileWriteElement("PublishResourceDirectory", publishResourceDirectory);
			}
		}

		/// <summary>
		/// Writes three sections from static Database queries: portfolios, windows and root
		/// segments. Each section, wrapper included, is omitted when its array fails HasAny.
		/// Segment content is written by the recursive DumpSegment, so these sections can be the
		/// deepest part of the file.
		/// </summary>
		private void DumpDatabase()
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1Database.html

			{
				PortfolioKey[] pfs = Database.GetPortfolios();

				if (pfs.HasAny())
				{
					FileWriteLine("<Portfolios>");
					using (new IndentPushPop(_indent))
					{
						foreach (var pf in pfs)
						{
							// The ID text is joined straight onto the tag name inside the opening
							// tag, while the closing tag is the bare name.
							FileWriteLine("<Portfolio"+pf.GetIDStr()+">");
							using (new IndentPushPop(_indent))
							{
								DumpPortfolio(pf);
							}
							FileWriteLine("</Portfolio>");
						}
					}
					FileWriteLine("</Portfolios>");
				}
			}

			{
				WindowKey[] keys = Database.GetWindowKeys();

				if (keys.HasAny())
				{
					FileWriteLine("<Windows>");
					using (new IndentPushPop(_indent))
					{
						foreach (var key in keys)
						{
							// A window gets its post-process effects first and then the same
							// segment dump as any other segment, because the WindowKey is passed
							// directly to DumpSegment.
							FileWriteLine("<Window"+key.GetNameStr()+key.GetIDStr()+">");
							using (new IndentPushPop(_indent))
							{
								DumpWindow(key);
								DumpSegment(key);
							}
							FileWriteLine("</Window>");
						}
					}
					FileWriteLine("</Windows>");
				}
			}

			{
				SegmentKey[] roots = Database.GetRootSegments();

				if (roots.HasAny())
				{
					FileWriteLine("<RootSegments>");
					using (new IndentPushPop(_indent))
					{
						foreach (var root in roots)
						{
							FileWriteLine("<Segment"+root.GetNameStr()+root.GetIDStr()+">");
							using (new IndentPushPop(_indent))
							{
								DumpSegment(root);
							}
							FileWriteLine("</Segment>");
						}
					}
					FileWriteLine("</RootSegments>");
				}
			}
		}

		/// <summary>
		/// Handles four kinds of definition: cube map, glyph, image and line pattern. A kind is
		/// written only when its ShowAll call returns true and the array is non-empty. Each entry
		/// gets the shared name output from DumpDefinition first, then the fields specific to its
		/// kind.
		/// </summary>
		private void DumpPortfolio(PortfolioKey p)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1PortfolioKey.html

			if (p.ShowAllCubeMapDefinitions(out CubeMapDefinition[] cubeMapDefinitions) && cubeMapDefinitions.HasAny())
			{
				FileWriteLine("<CubeMapDefinitions>");
				using (new IndentPushPop(_indent))
				{
					foreach (var cmd in cubeMapDefinitions)
					{
						// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1CubeMapDefinition.html
						FileWriteLine("<CubeMapDefinition>");
						using (new IndentPushPop(_indent))
						{
							DumpDefinition(cmd);
							DumpCubeMapDefinition(cmd);
						}
						FileWriteLine("</CubeMapDefinition>");
					}
				}
				FileWriteLine("</CubeMapDefinitions>");
			}

			if (p.ShowAllGlyphDefinitions(out GlyphDefinition[] glyphDefinitions) && glyphDefinitions.HasAny())
			{
				FileWriteLine("<GlyphDefinitions>");
				using (new IndentPushPop(_indent))
				{
					foreach (var gd in glyphDefinitions)
					{
						// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1GlyphDefinition.html
						FileWriteLine("<GlyphDefinition>");
						using (new IndentPushPop(_indent))
						{
							DumpDefinition(gd);
							DumpGlyphDefinition(gd);
						}
						FileWriteLine("</GlyphDefinition>");
					}
				}
				FileWriteLine("</GlyphDefinitions>");
			}

			if (p.ShowAllImageDefinitions(out ImageDefinition[] imageDefinitions) && imageDefinitions.HasAny())
			{
				FileWriteLine("<ImageDefinitions>");
				using (new IndentPushPop(_indent))
				{
					foreach (var id in imageDefinitions)
					{
						// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1ImageDefinition.html
						FileWriteLine("<ImageDefinition>");
						using (new IndentPushPop(_indent))
						{
							DumpDefinition(id);
							DumpImageDefinition(id);
						}
						FileWriteLine("</ImageDefinition>");
					}
				}
				FileWriteLine("</ImageDefinitions>");
			}

			if (p.ShowAllLinePatternDefinitions(out LinePatternDefinition[] linePatternDefinitions) && linePatternDefinitions.HasAny())
			{
				FileWriteLine("<LinePatternDefinitions>");
				using (new IndentPushPop(_indent))
				{
					foreach (var lpd in linePatternDefinitions)
					{
						// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1LinePatternDefinition.html
						FileWriteLine("<LinePatternDefinition>");
						using (new IndentPushPop(_indent))
						{
							DumpDefinition(lpd);
							DumpLinePatternDefinition(lpd);
						}
						FileWriteLine("</LinePatternDefinition>");
					}
				}
				FileWriteLine("</LinePatternDefinitions>");
			}
		}

		/// <summary>
		/// The null-conditional call yields null for a null def, and HasAny is then checked before
		/// the Name element is written.
		/// </summary>
		private void DumpDefinition(Definition def)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1Definition.html

			string name = def?.Name();
			if (name.HasAny())
			{
				FileWriteElement("Name", name);
			}
		}

		/// <summary>
		/// ShowOptions is not checked, so the TextureOptions wrapper is always written. It stays
		/// empty when every Show call below returns false. Each option line appears only when its
		/// Show call reports the value.
		/// </summary>
		private void DumpCubeMapDefinition(CubeMapDefinition cmd)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1CubeMapDefinition.html

			cmd.ShowOptions(out TextureOptionsKit opt);
			FileWriteLine("<TextureOptions>");
			using (new IndentPushPop(_indent))
			{
				if (opt.ShowDecal(out bool decal))
				{
					FileWriteLine(string.Format("<Decal state=\"{0}\" />", decal));
				}
				if (opt.ShowDecimationFilter(out Material.Texture.Decimation decFilter))
				{
					// Flag enums go through GetIndividualFlags with "|" as its argument, while the
					// bool and number values are formatted directly by string.Format.
					FileWriteLine("<DecimationFilter value=\"" + decFilter.GetIndividualFlags("|") + "\" />");
				}
				if (opt.ShowDownSampling(out bool down))
				{
					FileWriteLine(string.Format("<DownSampling value=\"{0}\" />", down));
				}
				if (opt.ShowInterpolationFilter(out Material.Texture.Interpolation intFilter))
				{
					FileWriteLine("<InterpolationFilter value=\"" + intFilter.GetIndividualFlags("|") + "\" />");
				}
				if (opt.ShowModulation(out bool mod))
				{
					FileWriteLine(string.Format("<Modulation value=\"{0}\" />", mod));
				}
				if (opt.ShowParameterizationSource(out Material.Texture.Parameterization parameterizeSource))
				{
					FileWriteLine("<ParameterizationSource value=\"" + parameterizeSource.GetIndividualFlags("|") + "\" />");
				}
				if (opt.ShowParameterOffset(out ulong paramOffset))
				{
					FileWriteLine(string.Format("<ParameterOffset value=\"{0}\" />", paramOffset));
				}
				if (opt.ShowTiling(out Material.Texture.Tiling tiling))
				{
					FileWriteLine("<Tiling value=\"" + tiling.GetIndividualFlags("|") + "\" />");
				}
				// The texture matrix is written as nested Row elements by DumpTransform.
				if (opt.ShowTransformMatrix(out MatrixKit xform))
				{
					FileWriteLine("<Transform>");
					using (new IndentPushPop(_indent))
					{
						DumpTransform(xform);
					}
					FileWriteLine("</Transform>");
				}
			}
			FileWriteLine("</TextureOptions>");
		}

		/// <summary>
		/// One GlyphElement wrapper holds the Color and Fill lines of all elements together, with
		/// no separate wrapper for each element. Offset and Radius come after it and are each
		/// written only when their Show call returns true.
		/// </summary>
		private void DumpGlyphDefinition(GlyphDefinition gd)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1GlyphDefinition.html
			gd.Show(out GlyphKit gk);

			if (gk.ShowElements(out GlyphElement[] glyphElements) && glyphElements.HasAny())
			{
				FileWriteLine("<GlyphElement>");
				using (new IndentPushPop(_indent))
				{
					foreach (var element in glyphElements)
					{
						// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1GlyphElement.html
						if (element.ShowColor(out Glyph.ColorSource colorSource, out byte index, out RGBAColor col))
						{
							// The color is written through the RGBAColor ToString, and the source
							// goes through GetIndividualFlags like the other enums.
							FileWriteLine(string.Format("<Color source=\"{0}\" index=\"{1}\" colorRGBA=\"{2}\" />", colorSource.GetIndividualFlags("|"), index, col));
						}
						if (element.ShowFill(out Glyph.Fill fill))
						{
							FileWriteLine("<Fill value=\"" + fill.GetIndividualFlags("|") + "\" />");
						}
					}
				}
				FileWriteLine("</GlyphElement>");
			}
			if (gk.ShowOffset(out GlyphPoint gp))
			{
				FileWriteLine(string.Format("<Offset x=\"{0}\" y=\"{1}\" />", gp.x, gp.y));
			}
			if (gk.ShowRadius(out sbyte rad))
			{
				FileWriteLine(string.Format("<Radius value=\"{0}\" />", rad));
			}
		}

		/// <summary>
		/// Each image property is written only when its Show call returns true.
		/// </summary>
		private void DumpImageDefinition(ImageDefinition id)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1ImageDefinition.html
			id.Show(out ImageKit ik);
			if (ik.ShowCompressionQuality(out float compression))
			{
				FileWriteLine(string.Format("<CompressionQuality value=\"{0}\" />", compression));
			}
			if (ik.ShowDownSampling(out bool down))
			{
				FileWriteLine(string.Format("<DownSampling state=\"{0}\" />", down));
			}
			if (ik.ShowFormat(out Image.Format format))
			{
				FileWriteLine("<Format value=\"" + format.GetIndividualFlags("|") + "\" />");
			}
			if (ik.ShowSize(out uint width, out uint height))
			{
				FileWriteLine(string.Format("<Size width=\"{0}\" height=\"{1}\" />", width, height));
			}
			if (ik.ShowData(out byte[] data))
			{
				// The pixel bytes are written only as the result of GetHash, not as raw data.
				// Because FileWriteElement skips empty content, an empty hash string leaves no
				// Data element.
				FileWriteElement("Data", data.GetHash());
			}
		}

		/// <summary>
		/// Writes the join style, then one Parallel element for each parallel kit, each filled in
		/// by DumpLinePatternParallel.
		/// </summary>
		private void DumpLinePatternDefinition(LinePatternDefinition lpd)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1LinePatternDefinition.html
			lpd.Show(out LinePatternKit lpk);

			if (lpk.ShowJoin(out LinePattern.Join join))
			{
				FileWriteLine("<Join value=\"" + join.GetIndividualFlags("|") + "\" />");
			}

			if (lpk.ShowParallels(out LinePatternParallelKit[] parallels) && parallels.HasAny())
			{
				FileWriteLine("<Parallels>");
				using (new IndentPushPop(_indent))
				{
					foreach (var par in parallels)
					{
						FileWriteLine("<Parallel>");
						using (new IndentPushPop(_indent))
						{
							DumpLinePatternParallel(par);
						}
						FileWriteLine("</Parallel>");
					}
				}
				FileWriteLine("</Parallels>");
			}
		}

		private void DumpLinePatternParallel(LinePatternParallelKit lppk)
		{
			if (lppk.ShowAbsoluteLength(out bool al))
			{
				FileWriteLine(string.Format("<AbsoluteLength state=\"{0}\" />", al));
			}
			if (lppk.ShowAbsoluteWeight(out bool aw))
			{
				FileWriteLine(string.Format("<AbsoluteWeight state=\"{0}\" />", aw));
			}
			if (lppk.ShowContinuous(out bool con))
			{
				FileWriteLine(string.Format("<Continuous state=\"{0}\" />", con));
			}
		}

		/// <summary>
		/// Reads the 16 floats with a stride of 4, so row r is made of elements r, r+4, r+8 and
		/// r+12. Row 0, for example, is elements 0, 4, 8 and 12. The array must hold at least 16
		/// values, or the indexing throws.
		/// </summary>
		private void DumpTransform(MatrixKit t)
		{
			if (t.ShowElements(out float[] elements))
			{
				FileWriteLine(string.Format("<Row cols=\"{0},{1},{2},{3}\" />", elements[0], elements[4], elements[8], elements[12]));
				FileWriteLine(string.Format("<Row cols=\"{0},{1},{2},{3}\" />", elements[1], elements[5], elements[9], elements[13]));
				FileWriteLine(string.Format("<Row cols=\"{0},{1},{2},{3}\" />", elements[2], elements[6], elements[10], elements[14]));
				FileWriteLine(string.Format("<Row cols=\"{0},{1},{2},{3}\" />", elements[3], elements[7], elements[11], elements[15]));
			}
		}

		/// <summary>
		/// Each effect line is written only when its Show call returns true. The enum values here
		/// are formatted with their default ToString, not GetIndividualFlags.
		/// </summary>
		private void DumpWindow(WindowKey windowKey)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1WindowKey.html
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1PostProcessEffects.html
			if (windowKey.ShowPostProcessEffects(out PostProcessEffectsKit ppek))
			{
				FileWriteLine("<PostProcessEffects>");
				using (new IndentPushPop(_indent))
				{
					if (ppek.ShowAmbientOcclusion(out bool ao, out float aoStrength, out PostProcessEffects.AmbientOcclusion.Quality aoQual, out float aoRadius, out float aoSharpness))
					{
						FileWriteLine(string.Format("<AmbientOcclusion state=\"{0}\" strength=\"{1}\" quality=\"{2}\" aoRadius=\"{3}\" aoSharpness=\"{4}\" />", ao, aoStrength, aoQual, aoRadius, aoSharpness));
					}
					if (ppek.ShowBloom(out bool bf, out float bb, out uint bs, out PostProcessEffects.Bloom.Shape bshape))
					{
						FileWriteLine(string.Format("<Bloom state=\"{0}\" strength=\"{1}\" blue=\"{2}\" shape=\"{3}\" />", bf, bb, bs, bshape));
					}
					if (ppek.ShowDepthOfField(out bool dof, out float dofStrength, out float dofNearDist, out float dofFarDist))
					{
						FileWriteLine(string.Format("<DepthOfField state=\"{0}\" strength=\"{1}\" nearDist=\"{2}\" farDist=\"{3}\" />", dof, dofStrength, dofNearDist, dofFarDist));
					}
					if (ppek.ShowEyeDomeLighting(out bool edl, out float eyeDomeLightingExp, out float eyeDomeLightingTol, out float eyeDomeLightingStrength))
					{
						FileWriteLine(string.Format("<EyeDomeLighting state=\"{0}\" exp=\"{1}\" tol=\"{2}\" strength=\"{3}\" />", edl, eyeDomeLightingExp, eyeDomeLightingTol, eyeDomeLightingStrength));
					}
					if (ppek.ShowSilhouetteEdges(out bool se, out float silhouetteEdgesTol, out bool silhouetteEdgesHeavyExterior))
					{
						FileWriteLine(string.Format("<SilhouetteEdges state=\"{0}\" tol=\"{1}\" heavyExterior=\"{2}\" />", se, silhouetteEdgesTol, silhouetteEdgesHeavyExterior));
					}
					if (ppek.ShowWorldScale(out float ws))
					{
						FileWriteLine(string.Format("<WorldScale scale=\"{0}\" />", ws));
					}
				}
				FileWriteLine("</PostProcessEffects>");
			}
		}

		/// <summary>
		/// Writes one segment's contents in fixed order: includes, includers, attribute locks,
		/// geometry counts, then subsegments. Each subsegment is written by calling this method
		/// again, so nesting in the output follows the segment tree, and the recursion depth equals
		/// the tree's depth. Both searches use SegmentOnly, so every level reports only its own
		/// items.
		/// </summary>
		private void DumpSegment(SegmentKey segKey)
		{
			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1SegmentKey.html

			// https://docs.techsoft3d.com/visualize/latest/api/csharp/classHPS_1_1SearchResults.html
			segKey.Find(Search.Type.Include, Search.Space.SegmentOnly, out SearchResults resInc);
			List<Key> includes;
			// The returned count decides whether anything is written, and the Includes wrapper
			// appears only when the count is positive.
			if (resInc.GetSearchResults(out includes) > 0)
			{
				FileWriteLine("<Includes>");
				using (new IndentPushPop(_indent))
				{
					foreach (var inc in includes)
					{
						// An include key is resolved to its target segment, which is named and
						// identified. Any other key type is written by its type name and ID
						// instead.
						if (inc.Type() == HPS.Type.IncludeKey)
						{
							SegmentKey targ = new IncludeKey(inc).GetTarget();
							FileWriteLine("<Include><Segment"+targ.GetNameStr()+targ.GetIDStr()+" /></Include>");
						}
						else
						{
							FileWriteLine(string.Format("<Include><{0}{1} /></Include>", inc.Type(), inc.GetIDStr()));
						}
					}
				}
				FileWriteLine("</Includes>");
			}

			// IncludedBy lines are written directly at the current level, with no wrapper, one for
			// each includer.
			segKey.ShowIncluders(out SegmentKey[] includers);
			if (includers.HasAny())
			{
				foreach (var includer in includers)
				{
					FileWriteLine("<IncludedBy><Segment"+includer.GetNameStr()+includer.GetIDStr()+" /></IncludedBy>");
				}
			}

			// types and states are read as parallel arrays. The loop runs over types.Length, so
			// states must be at least as long. Each lock becomes an element named after its type,
			// holding the bool text "True" or "False", which is never empty and so is never
			// skipped.
			segKey.GetAttributeLockControl().ShowLock(out AttributeLock.Type[] types, out bool[] states);
			if (types.HasAny() && states.HasAny())
			{
				FileWriteLine("<AttributeLocks>");
				using (new IndentPushPop(_indent))
				{
					for (int i = 0; i < types.Length; ++i)
					{
						FileWriteElement(types[i].ToString(), states[i].ToString());
					}
				}
				FileWriteLine("</AttributeLocks>");
			}

			segKey.Find(Search.Type.Geometry, Search.Space.SegmentOnly, out SearchResults resGeo);
			List<Key> geometries;
			if (resGeo.GetSearchResults(out geometries) > 0)
			{
				FileWriteLine("<Geometry>");
				using (new IndentPushPop(_indent))
				{
					// Counts geometry keys per type instead of listing them one by one.
					// TryGetValue leaves val at 0 for an unseen type, so the first key of a type
					// stores 1. For example, three keys of type A and one of type B give "<A
					// count="3" />" and "<B />". The order of these lines follows Dictionary
					// enumeration.
					Dictionary <HPS.Type, ulong> geoCount = new Dictionary <HPS.Type, ulong>();
					foreach (var geo in geometries)
					{
						ulong val = 0;
						geoCount.TryGetValue(geo.Type(), out val);
						val++;
						geoCount[geo.Type()] = val;
					}

					foreach (var kvp in geoCount)
					{
						var geoT = kvp.Key;
						var geoC = kvp.Value;

						string countStr = geoC > 1 ? string.Format(" count=\"{0}\"", geoC) : "";
						FileWriteLine(string.Format("<{0}{1} />", geoT, countStr));
					}
				}
				FileWriteLine("</Geometry>");
			}

			// Each subsegment is wrapped in its own Segment element, and its contents are written
			// one level deeper by the recursive call.
			segKey.ShowSubsegments(out SegmentKey[] subsegments);
			if (subsegments.HasAny())
			{
				foreach (var subseg in subsegments)
				{
					FileWriteLine("<Segment"+subseg.GetNameStr()+subseg.GetIDStr()+">");
					using (new IndentPushPop(_indent))
					{
						DumpSegment(subseg);
					}
					FileWriteLine("</Segment>");
				}
			}
		}
	}
}
