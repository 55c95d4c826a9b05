// Stand-in for billing (in-app purchases): nothing is ever paid.
public class UnpaidIAB : com.beltelor.LORVARELGame.ITLPIAB {}
