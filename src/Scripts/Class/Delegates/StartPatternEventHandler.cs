public delegate void StartPatternsEventHandler () ;
