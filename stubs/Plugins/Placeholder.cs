namespace SimpleJSON { }
