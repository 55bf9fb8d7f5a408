MainPanel = {}
