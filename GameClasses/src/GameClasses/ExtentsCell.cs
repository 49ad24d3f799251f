/*
 * Keeps, for one grid cell, a singly linked list of game objects in which AddObj admits each
 * object id at most once, appending at the tail. RemoveObj unlinks the first node whose id
 * matches. Reset clears the neighbour links, which nothing here sets again.
 */
namespace GameClasses
{
	public class ExtentsCellNode
	{
		public ExtentsCellNode next;
		public GameObj gameObj;

		public ExtentsCellNode()
		{
		}
	}

	public class ExtentsCell
	{
		public ExtentsGrid grid;

		public ExtentsCell cellUp;
		public ExtentsCell cellDown;
		public ExtentsCell cellLeft;
		public ExtentsCell cellRight;

		public int cellX, cellY;

		public ExtentsCellNode startNode;

		public ExtentsCell(ExtentsGrid newGrid, int newX, int newY)
		{
			cellX = newX;
			cellY = newY;
			// Reset nulls grid, so grid must be assigned after it, or the cell would keep a null
			// grid.
			Reset();
			grid = newGrid;
		}

		public void Reset()
		{
			grid = null;

			startNode = null;

			cellUp = null;
			cellDown = null;
			cellLeft = null;
			cellRight = null;
		}

		//Steals obj not copies
		public bool AddObj(GameObj newGameObj)
		{
			if (startNode == null)
			{
				startNode = new ExtentsCellNode();
				startNode.gameObj = newGameObj;
				startNode.next = null;
				return true;
			}
			else
			{
				ExtentsCellNode currNode = startNode;
				while (currNode.next != null)
				{
					if (currNode.gameObj.id == newGameObj.id)
					{
						//Already have this one
						return false;
					}
					currNode = currNode.next;
				}

				// The loop stops on the tail without comparing it, so the tail's id is checked
				// here.
				if (currNode.gameObj.id == newGameObj.id)
				{
					return false;
				}

				ExtentsCellNode newNode = new ExtentsCellNode();
				newNode.gameObj = newGameObj;
				currNode.next = newNode;
				newNode.next = null;
				return true;
			}
		}

		//Frees up obj...obj is still yours
		public bool RemoveObj(GameObj checkGameObj)
		{
			ExtentsCellNode currNode = startNode;
			ExtentsCellNode prevNode = startNode;
			while (currNode != null)
			{
				if (currNode.gameObj.id == checkGameObj.id)
				{
					// prevNode equals startNode on the first pass, so a head match moves startNode
					// instead of relinking.
					if (currNode == startNode)
					{
						startNode = startNode.next;
						return true;
					}
					else
					{
						prevNode.next = currNode.next;
						return true;
					}
				}
				prevNode = currNode;
				currNode = currNode.next;
			}

			// An empty list or an id that is not present both end here.
			return false;
		}
	}
}
