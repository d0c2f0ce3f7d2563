/*
 * Parses text whose '#'-separated fields alternate between name and description into two parallel
 * arrays of 150 slots. Example: "#1 Sword#A blade" gives the name "Sword" and the description "A
 * blade".
 */
using System;

public class DescriptionDataScript
{
	public string[] names = new string[150];
	public string[] descriptions = new string[150];
	
	
	public DescriptionDataScript (string data){
		
		
		
		
		// Leading '#' characters are dropped so that the first field is a name and not an empty
		// entry.
		data = data.TrimStart('#');
		string[] entries = data.Split('#');
		int i = 0;
		int j = 0;
		bool split = true;
		for(int q = 0; q < entries.Length; q ++){
			if(split == true){
				// Leading digits and surrounding whitespace are stripped from names only.
				names[i] = entries[q].TrimStart('0','1','2','3','4','5','6','7','8','9').Trim();
				i ++;
			} else {
				descriptions[j] = entries[q].Trim();
				j ++;
			}
			split = !split;
		}
		
		
	}
	
	
	
	
}
