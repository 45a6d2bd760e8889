/*
 * A row of a part's state table. It applies in startState, moves to endState, matches an input
 * pattern, and yields pulses from a packed output string. In that string an X takes one character,
 * and every other letter takes two: the value, then a heading letter passed to strToHeading.
 * getOutput delegates wildcard values to getDValue and getSValue.
 */
namespace CircuitGame
{
	public class TuringRow
	{
		public int startState;		
		public int endState;
		public string inputVals;
		public string outputVals;

		public TuringRow(int start, string input, string output, int end)
		{
			startState = start;
			endState = end;
			inputVals = input;
			outputVals = output;
		}

		public bool inputsMatch(string realInputs)
		{
			if (realInputs.Length != inputVals.Length) 
			{
				return false;
			}

			// R, G, B, P, K and X must match exactly, D accepts R, G or B, and S accepts R, G, B
			// or K. Any other pattern letter accepts anything, so pattern "DK" matches "GK" but
			// not "KK".
			for (int l1=0; l1 < realInputs.Length; l1++)
			{
				switch (inputVals.Substring(l1,1))
				{
					case "R":
					case "G":
					case "B":
					case "P":
					case "K":
					case "X":
						if (inputVals.Substring(l1,1) != realInputs.Substring(l1,1))
							return false;
						break;
					case "D":
						if ((realInputs.Substring(l1,1) != "R") && (realInputs.Substring(l1,1) != "G") && (realInputs.Substring(l1,1) != "B"))
							return false;
						break;
					case "S":
						if ((realInputs.Substring(l1,1) != "R") && (realInputs.Substring(l1,1) != "G") && (realInputs.Substring(l1,1) != "B") && (realInputs.Substring(l1,1) != "K"))
							return false;
						break;
				}
			}

			return true;
		}

		public Pulse getOutput(int num, string realInputs)
		{
			// The K value and East heading are placeholders; each returning branch overwrites
			// both.
			Pulse temp = new Pulse("K", PulseHeading.PulseHeadingValue.East);
			int numOnHere = 0;

			// The loop skips earlier outputs by their width. For outputVals "XGhDh", where h is a
			// heading letter, and num 2: the X moves numOnHere to 1 and Gh moves it to 3. The D at
			// index 3 then takes its heading from index 4.
			for (int l1=0; l1 <= num; l1++)
			{
				if (l1 == num) 
				{
					switch (outputVals.Substring(numOnHere,1))
					{
						case "X":
							return null; //do nothing
						case "R":
						case "G":
						case "B":
						case "P":
						case "K":
							temp.desc = outputVals.Substring(numOnHere,1);
							temp.head = PulseHeading.strToHeading(outputVals.Substring(numOnHere+1,1));
							return temp;
						case "D":
							temp.desc = getDValue(realInputs);
							temp.head = PulseHeading.strToHeading(outputVals.Substring(numOnHere+1,1));
							return temp;
						case "S":
							temp.desc = getSValue(realInputs);
							temp.head = PulseHeading.strToHeading(outputVals.Substring(numOnHere+1,1));
							return temp;
						default:
							System.Windows.Forms.MessageBox.Show("Error: output " + num + " of " + outputVals + " could not be determined");
							return null;
					}
				} 
				else //otherwise, skip to the next one
				{
					if (outputVals.Substring(numOnHere,1) == "X")
						numOnHere++;
					else 
						numOnHere += 2;
				}
			}

			// Reached only when num is negative, since otherwise the loop returns at l1 == num.
			System.Windows.Forms.MessageBox.Show("Error: output " + num + " of " + outputVals + " could not be determined");
			return null;
		}
		
		public string getDValue(string realInputs)
		{
			// Returns the first R, G or B in input order, so "KGR" gives "G".
			for (int l1=0; l1 < realInputs.Length; l1++)
			{
				if (realInputs.Substring(l1,1) == "R")
					return "R";
				else if (realInputs.Substring(l1,1) == "G")
					return "G";
				else if (realInputs.Substring(l1,1) == "B")
					return "B";
			}

			System.Windows.Forms.MessageBox.Show("Error: D evaluated to X when it shouldn't have");
			return "X";
		}

		public string getSValue(string realInputs)
		{
			// Unlike getDValue, a K also counts here, so "KGR" gives "K".
			for (int l1=0; l1 < realInputs.Length; l1++)
			{
				if (realInputs.Substring(l1,1) == "R")
					return "R";
				else if (realInputs.Substring(l1,1) == "G")
					return "G";
				else if (realInputs.Substring(l1,1) == "B")
					return "B";
				else if (realInputs.Substring(l1,1) == "K")
					return "K";
			}

			System.Windows.Forms.MessageBox.Show("Error: S evaluated to X when it shouldn't have");
			return "X";
		}
	}
}
