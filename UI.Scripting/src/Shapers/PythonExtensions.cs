/*
 * Extension methods that render scripting data objects as Python expressions. Every result ends
 * with a newline, and a null object renders as None. Simple values return one string; composite
 * ones return a pair in which command holds assignment lines defining helper variables and shaped
 * is the constructor call that refers to them. The shared ref index gives those variables numeric
 * suffixes, and nested calls advance it further, so one counter passed through a whole script
 * keeps the names distinct.
 */
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;

namespace UI.Scripting.Shapers
{
	public static class PythonExtensions
	{
		public static (string command, string shaped) PythonString(this IN_Ray ray, ref int index)
		{
			if (ray == null)
				return (null, "None" + System.Environment.NewLine);

			var startPoint = $"start{++index}";
			var normal = $"normal{index}";

			var commandString = startPoint + " = " + ray.StartPoint.PythonString() + normal + " = " +
			                    ray.Normal.PythonString();

			// Pre-increment above: with index 0 the names are start1 and normal1, and because each
			// piece ends with a newline, command comes out as two assignment lines. A null Length
			// is written as None.
			return (commandString,
				"IN_Ray(" + startPoint + ", " + normal + ", " + (ray.Length?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "None") + ")" + System.Environment.NewLine);
		}

		public static string PythonString(this IN_NVector vector)
		{
			if (vector == null)
				return "None" + System.Environment.NewLine;

            // Invariant formatting keeps a period as the decimal separator whatever the machine
            // culture, which Python number literals need.
            return
                System.FormattableString.Invariant($"IN_NVector({vector.GetNVector().x}, {vector.GetNVector().y}, {vector.GetNVector().z})") +
                System.Environment.NewLine;
        }

		public static string PythonString(this IN_UnitVector vector)
		{
			if (vector == null)
				return "None" + System.Environment.NewLine;

            return System.FormattableString.Invariant($"IN_UnitVector({vector.UnitVector.x}, {vector.UnitVector.y}, {vector.UnitVector.z})") + System.Environment.NewLine;
		}

		public static (string command, string shaped) PythonString(this IN_CADModelEntityWrapper wrapper, ref int index)
		{
			if (wrapper == null)
				return (null, "None" + System.Environment.NewLine);

			var entity = $"wrapper{++index}";

			var commandString = entity + " = " + wrapper.Entity.PythonString();

			return (commandString, "IN_CADModelEntityWrapper(" + wrapper.Highlighted + ", " + wrapper.Selected + ", " + entity + ")" + System.Environment.NewLine);
		}

		public static string PythonString(this IN_CADEntityDetails entityDetails)
		{
			if (entityDetails == null)
				return "None" + System.Environment.NewLine;
			// Path and Type are placed inside double quotes as they stand; the data owner is
			// looked up by path when the script runs, and a null owner leaves that quoted argument
			// empty.
			return "IN_CADEntityDetails(\"" + entityDetails.Path + "\", \"" + entityDetails.Type + "\", IN_GetObject().FindData(\"" + entityDetails.DataOwner?.Path + "\"))" + System.Environment.NewLine;
		}

		public static (string command, string shaped) PythonString(this IN_CADSelectionDetails details, ref int index)
		{
			if (details == null)
				return (null, "None" + System.Environment.NewLine);

			var point = $"selectedPoint{++index}";
			var normal = $"selectedNormal{index}";
			var entity = $"entity{index}";

			var commandString = point + " = " + details.SelectedPoint.PythonString() + normal + " = " +
			                    details.SelectedNormal.PythonString();

			(string extraCommand, string extraShaped) = details.Entity.PythonString(ref index);

			// Entity is shaped after the names above are fixed, so it takes the next index: from 0
			// this gives selectedPoint1, selectedNormal1, entity1 and wrapper2. A null entity
			// yields a null command, which concatenation treats as empty, so only "entity1 = None"
			// is added.
			commandString += extraCommand + entity + " = " + extraShaped;

			return (commandString, "IN_CADSelectionDetails(" + point + ", " + normal + ", " + entity  + ")" + System.Environment.NewLine);
		}
		
		public static (string command, string shaped) PythonString(this IN_CADSelection cadSelection, ref int index)
		{
			if (cadSelection == null)
				return (null, "None" + System.Environment.NewLine);

			var data = $"data{++index}";
			var ray = $"ray{index}";
			var selectionDetails = $"selectionDetails{index}";

			// Ray and Details advance index only when they are not null. From 0 a full selection
			// gives data1, ray1, selectionDetails1, then start2 and normal2, then selectedPoint3,
			// selectedNormal3, entity3 and finally wrapper4.
			var commandString = data + " = " + cadSelection.Data.PythonString();
			(var rayCommand, var rayShaped) = cadSelection.Ray.PythonString(ref index);
			commandString += rayCommand + ray + " = " + rayShaped;
			(var detailsCommand, var detailsShaped) = cadSelection.Details.PythonString(ref index);
			commandString += detailsCommand + selectionDetails + " = " + detailsShaped;

			return (commandString, "IN_CADSelection(" + data + ", " + ray + ", " + selectionDetails + ")" + System.Environment.NewLine);
		}

		public static string PythonString(this IN_Data saData)
		{
			if (saData == null)
				return "None" + System.Environment.NewLine;
			return "IN_GetObject().FindData(\"" + saData.Path + "\")" + System.Environment.NewLine;
		}

		public static string PythonString(this IN_DataLocation location)
		{
			if (location == null)
				return "None" + System.Environment.NewLine;
			return "IN_GetObject().FindDataLocation(\"" + location.Path + "\")" + System.Environment.NewLine;
		}
	}
}
