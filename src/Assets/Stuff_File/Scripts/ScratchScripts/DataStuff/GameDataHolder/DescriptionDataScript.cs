using System;

public class DescriptionDataScript
{
	public string[] names = new string[150];
	public string[] descriptions = new string[150];
	
	
	public DescriptionDataScript (string data){
		
		
		
		
		data = data.TrimStart('#');
		string[] data2 = data.Split('#');
		int i = 0;
		int j = 0;
		bool split = true;
		for(int q = 0; q < data2.Length; q ++){
			if(split == true){
				names[i] = data2[q].TrimStart('0','1','2','3','4','5','6','7','8','9').Trim();
				i ++;
			} else {
				descriptions[j] = data2[q].Trim();
				j ++;
			}
			split = !split;
		}
		
		
	}
	
	
	
	
}
